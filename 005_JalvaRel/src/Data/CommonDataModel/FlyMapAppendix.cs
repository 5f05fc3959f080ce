using System.IO;

namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// A fly-time map: float MinX, MaxX, MinY, MaxY, then FlyTimeMatrix.MX × MY float cells.
    /// </summary>
    public class FlyMapAppendix : IDatasetAppendix
    {
        public FlyTimeMatrix Matrix { get; set; }

        public AppendixType Type => AppendixType.FlyMap;

        public static FlyMapAppendix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var matrix = new FlyTimeMatrix
                {
                    MinX = reader.ReadSingle(),
                    MaxX = reader.ReadSingle(),
                    MinY = reader.ReadSingle(),
                    MaxY = reader.ReadSingle()
                };
                for (var x = 0; x < FlyTimeMatrix.MX; x++)
                    for (var y = 0; y < FlyTimeMatrix.MY; y++)
                        matrix.Matrix[x, y] = reader.ReadSingle();
                return new FlyMapAppendix { Matrix = matrix };
            }
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Matrix.MinX);
                writer.Write(Matrix.MaxX);
                writer.Write(Matrix.MinY);
                writer.Write(Matrix.MaxY);
                for (var x = 0; x < FlyTimeMatrix.MX; x++)
                    for (var y = 0; y < FlyTimeMatrix.MY; y++)
                        writer.Write(Matrix.Matrix[x, y]);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
