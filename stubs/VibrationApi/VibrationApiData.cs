// Stand-in for the vibration monitoring web service's database: users, the folder tree with its
// data sources and tags, schematics, and what clients uploaded and asked to calculate.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using JalvaRel.Vibration.Data.Api;

namespace VibrationApi
{
    public class VibrationApiUser
    {
        public string User { get; set; }
        public string Password { get; set; }
        /// <summary>admin, user or viewer (VConsts.StsyemRole).</summary>
        public string Role { get; set; } = "user";
    }

    public class VibrationApiData
    {
        public List<VibrationApiUser> Users { get; set; } = new List<VibrationApiUser>();

        /// <summary>Root folders; each nests its children.</summary>
        public List<VNodeJson> Nodes { get; set; } = new List<VNodeJson>();

        /// <summary>One schematic per folder, sensor positions in the schematic's own size.</summary>
        public List<VShematicJson> Schematics { get; set; } = new List<VShematicJson>();

        /// <summary>Datasets received by api/upload.</summary>
        public List<VValueList> Uploaded { get; set; } = new List<VValueList>();

        /// <summary>Folder id → number of uploaded datasets the last api/calculate took in.</summary>
        public Dictionary<long, int> Calculated { get; set; } = new Dictionary<long, int>();

        public static VibrationApiData Load(string path) => JsonSerializer.Deserialize<VibrationApiData>(File.ReadAllText(path));
    }
}
