/*
 * A node in a named tree of test objects and test points, which raises change notifications and is
 * saved as XML. Children live in Nodes, and Owner links upward and is rebuilt by SetOwners after
 * loading. Test points get their display children lazily from a shared static loader, with a
 * DBNull entry in NodeChildren marking a list that has not been loaded yet. GetPath turns the
 * chain of names into a relative file path.
 */
namespace PDUnit.Communication.Data;

using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

/// <summary>Объект данных для перемещения по структуре объектов (дерево данных в ControlGrid)</summary>
public class StructuralNode : INotifyPropertyChanged, IEditName {
	/// <summary>Режим редактирования</summary>
	private bool _isEditing;

	private          bool _isEditingDone;
	/// <summary>Уникальный идентификатор</summary>
	private          string _id;
	/// <summary>Имя узла дерева ControlGrid</summary>
	private          string _name;
	/// <summary>Обозначения контрольных точек</summary>
	private          string _description;
	/// <summary>Тип объекта данных (НК/Объект/Точка)</summary>
	private          StructuralNodeType _type = StructuralNodeType.TestPoint;

	private ObservableCollection<StructuralNode> _nodes = [];

	/// <summary>
	/// Starts with a single DBNull placeholder; AllChildren reads it as the signal to call the
	/// loader, whose results then replace it.
	/// </summary>
	[XmlIgnore]
	public ObservableCollection<object> NodeChildren { get; } = [DBNull.Value];

	public StructuralNode() { }

	public StructuralNode(StructuralNode owner) : this() {
		Owner = owner;
	}

	/// <summary>
	/// Yields this node first, then its descendants depth-first in Nodes order.
	/// </summary>
	public IEnumerable<StructuralNode> All() {
		yield return this;

		foreach (var item in _nodes.SelectMany(i => i.All())) {
			yield return item;
		}
	}

	/// <summary>Режим редоктирования</summary>
	[XmlIgnore]
	public bool IsEditing {
		get => _isEditing;

		set {
			_isEditing = value;
			OnPropertyChanged();
		}
	}

	/// <summary>Флаг успешного завершения редактирования</summary>
	[XmlIgnore]
	public bool IsEditingDone {
		get => _isEditingDone;

		set {
			_isEditingDone = value;
			OnPropertyChanged();
		}
	}

	/// <summary>Уникальный идентификатор</summary>
	public string Id {
		get => _id;

		set {
			_id = value;
			OnPropertyChanged();
		}
	}

	/// <summary>Имя узла дерева ControlGrid</summary>
	public string Name {
		get => _name;

		set {
			_name = value;
			OnPropertyChanged();
		}
	}

	/// <summary>Обозначения контрольных точек</summary>
	public string Description {
		get => _description;

		set {
			_description = value;
			OnPropertyChanged();
		}
	}

	private static readonly string INVALIDREGSTR = GetRegexString();

	private static string GetRegexString() {
		var invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
		// The first branch replaces trailing dots, together with any invalid characters just
		// before them; the second replaces each run of invalid characters. Both use a single
		// underscore, so "A//B" becomes "A_B" and "Point." becomes "Point_".
		var regexSearch = $"([{invalidChars}]*\\.+$)|([{invalidChars}]+)";

		return regexSearch;
	}

	public static string MakeValidFileName(string name) {
		return Regex.Replace(name, INVALIDREGSTR, "_");
	}

	/// <summary>
	/// Recurses up the Owner chain, putting each owner's cleaned name in front; a point "P1" under
	/// "Unit/2" gives "Unit_2" combined with "P1". A null Name becomes an empty segment.
	/// </summary>
	public string GetPath(string part = null) {
		var name = MakeValidFileName(Name ?? string.Empty);
		part = part switch {
			null => name,
			_    => Path.Combine(name, part),
		};

		return Owner switch {
			null => part,
			_    => Owner.GetPath(part),
		};
	}

	/// <summary>Тип объекта данных (НК/Объект/Точка)</summary>
	public StructuralNodeType Type {
		get => _type;

		set {
			_type = value;
			OnPropertyChanged();
		}
	}

	[XmlIgnore]
	public StructuralNode Owner { get; set; }

	public void SetOwners() {
		foreach (var node in Nodes) {
			node.Owner = this;
			node.SetOwners();
		}
	}

	/// <summary>
	/// Returns this node or the nearest owner of the given type, or null when no node up to the top
	/// matches.
	/// </summary>
	public StructuralNode GetOwner(StructuralNodeType type) {
		if (Type == type) {
			return this;
		}

		return Owner?.GetOwner(type);
	}

	public ObservableCollection<StructuralNode> Nodes {
		get => _nodes;

		set {
			_nodes = value;
			OnPropertyChanged();
		}
	}

	/// <summary>Список подчиненных узлов</summary>
	[XmlIgnore]
	public IEnumerable AllChildren {
		// Non-point nodes clear NodeChildren and return Nodes. For a test point with a loader set,
		// only the untouched placeholder starts a load; without a loader, the list is emptied. The
		// load is not awaited, so the returned collection fills later and raises its own change
		// events.
		get {
			if (Type != StructuralNodeType.TestPoint) {
				NodeChildren.Clear();
			}

			if (NodeChildrenLoader is not null) {
				if (NodeChildren.Count == 1 && NodeChildren[0] == DBNull.Value) {
					GetNodeChildren();
				}
			}
			else {
				NodeChildren.Clear();
			}

			return Type == StructuralNodeType.TestPoint ? NodeChildren : Nodes;
		}
	}

	private async void GetNodeChildren() {
		try {
			IEnumerable tmp;

			try {
				// NodeChildren is cleared even when loading fails, so the placeholder is gone and
				// the load does not start again; errors are swallowed.
				tmp = await NodeChildrenLoader?.LoadNodeChildrenAsync(this);
			}
			finally {
				NodeChildren.Clear();
			}

			if (tmp is not null) {
				foreach (var item in tmp) {
					NodeChildren.Add(item);
				}
			}
		}
		catch {
			// ignored
		}
	}

	#region INotifyPropertyChanged

	public event PropertyChangedEventHandler PropertyChanged;

	private void OnPropertyChanged([CallerMemberName] string propertyName = "") {
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	/// <summary>
	/// Shared by every node; it must be set before AllChildren is read for test points to list
	/// loaded children.
	/// </summary>
	public static INodeChildrenLoader NodeChildrenLoader { get; set; }
}
