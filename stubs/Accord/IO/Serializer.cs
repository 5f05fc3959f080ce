// Stands in for Accord.IO.Serializer: saves and loads the models of this stand-in (a binary form of its own).
using System;
using System.IO;

namespace Accord.IO
{
    /// <summary>A model of this stand-in that writes and reads its own state.</summary>
    public interface IStandInModel
    {
        void Write(BinaryWriter writer);
        void Read(BinaryReader reader);
    }

    public static class Serializer
    {
        private const string Magic = "AccordStandIn.Model.1";

        public static void Save<T>(this T obj, Stream stream)
        {
            if (!(obj is IStandInModel model)) throw new NotSupportedException(typeof(T) + " can't be saved by this stand-in.");
            using var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
            writer.Write(Magic);
            writer.Write(obj.GetType().AssemblyQualifiedName);
            model.Write(writer);
        }

        public static T Load<T>(Stream stream)
        {
            using var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
            if (reader.ReadString() != Magic) throw new InvalidDataException("Not a model saved by Serializer.");
            var type = Type.GetType(reader.ReadString(), true);
            if (!typeof(T).IsAssignableFrom(type)) throw new InvalidDataException($"Stream holds {type}, not {typeof(T)}.");
            var model = (IStandInModel)Activator.CreateInstance(type, true);
            model.Read(reader);
            return (T)model;
        }
    }
}
