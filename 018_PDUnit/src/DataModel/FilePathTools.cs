using PDUnit.Communication.Data;

namespace PDUnit.DataModel
{
    /// <summary>
    /// File and folder names from user text: the rule is 014's (StructuralNode.MakeValidFileName),
    /// so local folders and the server's nodes are named alike.
    /// </summary>
    public static class FilePathTools
    {
        public static string MakeValidFileName(string name) => StructuralNode.MakeValidFileName(name);
    }
}
