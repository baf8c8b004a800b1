// Stand-in for CSLA .NET's serialization helpers (Csla.Serialization): written from this product's callers; not the library's code.
namespace Csla.Serialization
{
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Serializes object graphs for cloning and for the trip across the WCF data portal.
    /// Business objects are [Serializable], so the whole graph (values, state, children)
    /// arrives intact.
    /// </summary>
    internal static class ObjectCloner
    {
        /// <summary>
        /// Makes a deep copy of an object graph.
        /// </summary>
        public static object Clone(object graph)
        {
            if (graph == null)
            {
                return null;
            }

            return Deserialize(Serialize(graph));
        }

        /// <summary>
        /// Serializes an object graph to bytes.
        /// </summary>
        public static byte[] Serialize(object graph)
        {
            using (var buffer = new MemoryStream())
            {
                new BinaryFormatter().Serialize(buffer, graph);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Rebuilds an object graph from bytes.
        /// </summary>
        public static object Deserialize(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            using (var buffer = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(buffer);
            }
        }
    }
}
