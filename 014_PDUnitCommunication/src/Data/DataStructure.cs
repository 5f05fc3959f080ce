/*
 * Holds the root nodes of a structural tree, saves and loads it as XML, and looks up test points
 * by Id. After loading, owner links are rebuilt down the tree because Owner is not stored in the
 * XML. The point index is a lock-guarded snapshot of the tree taken when it is built.
 */
namespace PDUnit.Communication.Data;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using netExtensionLib.Xml;

public class DataStructure : INotifyPropertyChanged {
	public const string EXTENSION = "csnc";
	private ObservableCollection<StructuralNode> _nodes = [];

	public ObservableCollection<StructuralNode> Nodes {
		get => _nodes;

		set {
			_nodes = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Must run after any deserialization, because GetPath and GetOwner walk the Owner links.
	/// </summary>
	public void SetOwners() {
		foreach (var node in Nodes) {
			node.SetOwners();
		}
	}

	[XmlIgnore]
	public string ActualPath { get; set; }

	private readonly object                    _lock = new();
	private          ILookup<string, StructuralNode> _pointIndex;

	/// <summary>
	/// Call this again after adding, removing or re-identifying test points, because the index does
	/// not follow tree changes.
	/// </summary>
	public void BuildPointIndex() {
		lock (_lock) {
			_pointIndex = All().Where(i => i.Type == StructuralNodeType.TestPoint).ToLookup(i => i.Id);
		}
	}

	public StructuralNode FindPointById(string id) {
		lock (_lock) {
			if (_pointIndex is null) {
				BuildPointIndex();
			}

			// A missing Id yields an empty group and so returns null; with duplicate Ids, the
			// first in tree order wins.
			return _pointIndex[id]?.FirstOrDefault();
		}
	}

	public IEnumerable<StructuralNode> All() {
		return _nodes.SelectMany(n => n.All());
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private   void OnPropertyChanged([CallerMemberName] string propertyName = "") {
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public async Task SaveAsync(string fileName) {
		await Task.Run(() => SerializationExtension.FileSerializeAs<DataStructure>(this, fileName));
	}

	public static async Task<DataStructure> LoadAsync(string fileName) {
		var result = await Task.Run(() => LoadStructure(fileName));

		result?.SetOwners();

		return result;
	}

	public static DataStructure Load(string fileName) {
		var tmp = LoadStructure(fileName);
		tmp?.SetOwners();

		return tmp;
	}

	/// <summary>
	/// A missing or unreadable file gives an empty structure instead of an exception.
	/// </summary>
	private static DataStructure LoadStructure(string fileName) {
		try {
			if (System.IO.File.Exists(fileName)) {
				return SerializationExtension.FileDeserializeAs<DataStructure>(fileName);
			}
		}
		catch {
			// ignored
		}

		return new DataStructure();
	}
}
