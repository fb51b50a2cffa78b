using System.IO;
using System.Text;

namespace System.Xml.Serialization
{
    /// <summary>Extends classes in the System.Xml.Serialization namespace.</summary>
    public static class XmlSerializerExtensions
    {
        /// <summary>Deserializes a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for deserialization.</param>
        /// <param name="s">String containing the object to be deserialized.</param>
        /// <returns>The deserialized object.</returns>
        public static object Deserialize(this XmlSerializer serializer, string s)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // Disposing the reader disposes the StringReader it wraps; a null string fails when
            // the reader is created.
            using (var reader = XmlReader.Create(new StringReader(s)))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>Deserializes a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for deserialization.</param>
        /// <param name="s">String containing the object to be deserialized.</param>
        /// <param name="encodingStyle">The encoding style of the serialized XML.</param>
        /// <returns>The deserialized object.</returns>
        public static object Deserialize(this XmlSerializer serializer, string s, string encodingStyle)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            using (var reader = XmlReader.Create(new StringReader(s)))
            {
                return serializer.Deserialize(reader, encodingStyle);
            }
        }

        /// <summary>Deserializes the content of a file.</summary>
        /// <param name="serializer">XmlSerializer that should be used for deserialization.</param>
        /// <param name="path">Path of the file containing the object to be deserialized.</param>
        /// <param name="o">The deserialized object.</param>
        public static void Deserialize(this XmlSerializer serializer, string path, out object o)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // FileShare.ReadWrite lets the file be read while another process holds it open for
            // writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                o = serializer.Deserialize(stream);
            }
        }

        /// <summary>Serializes an object to a file.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="path">Path of the file to be written.</param>
        /// <param name="o">Object to be serialized.</param>
        public static void Serialize(this XmlSerializer serializer, string path, object o)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // FileMode.Create truncates an existing file, so a failed serialization can leave it
            // partly written.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(stream, o);
            }
        }

        /// <summary>Serializes an object to a file.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="path">Path of the file to be written.</param>
        /// <param name="o">Object to be serialized.</param>
        /// <param name="namespaces">The namespaces referenced by the object.</param>
        public static void Serialize(this XmlSerializer serializer, string path, object o, XmlSerializerNamespaces namespaces)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(stream, o, namespaces);
            }
        }

        /// <summary>Serializes an object to a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="o">Object to be serialized.</param>
        /// <param name="s">Serialized string.</param>
        public static void Serialize(this XmlSerializer serializer, object o, out string s)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            var buffer = new StringBuilder();
            // Writing to a StringBuilder means the XML declaration names UTF-16, whatever encoding
            // the string is later saved in.
            using (var writer = XmlWriter.Create(buffer))
            {
                serializer.Serialize(writer, o);
            }

            // Read only after the writer is disposed, because the writer flushes its remaining
            // output on dispose.
            s = buffer.ToString();
        }

        /// <summary>Serializes an object to a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="o">Object to be serialized.</param>
        /// <param name="namespaces">The namespaces referenced by the object.</param>
        /// <param name="s">Serialized string.</param>
        public static void Serialize(this XmlSerializer serializer, object o, XmlSerializerNamespaces namespaces, out string s)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            var buffer = new StringBuilder();
            using (var writer = XmlWriter.Create(buffer))
            {
                serializer.Serialize(writer, o, namespaces);
            }

            s = buffer.ToString();
        }

        /// <summary>Serializes an object to a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="o">Object to be serialized.</param>
        /// <param name="namespaces">The namespaces referenced by the object.</param>
        /// <param name="encodingStyle">The encoding style of the serialized XML.</param>
        /// <param name="s">Serialized string.</param>
        public static void Serialize(this XmlSerializer serializer, object o, XmlSerializerNamespaces namespaces, string encodingStyle, out string s)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            var buffer = new StringBuilder();
            using (var writer = XmlWriter.Create(buffer))
            {
                serializer.Serialize(writer, o, namespaces, encodingStyle);
            }

            s = buffer.ToString();
        }

        /// <summary>Serializes an object to a string.</summary>
        /// <param name="serializer">XmlSerializer that should be used for serialization.</param>
        /// <param name="o">Object to be serialized.</param>
        /// <param name="namespaces">The namespaces referenced by the object.</param>
        /// <param name="encodingStyle">The encoding style of the serialized XML.</param>
        /// <param name="id">The base for generated SOAP ids.</param>
        /// <param name="s">Serialized string.</param>
        public static void Serialize(this XmlSerializer serializer, object o, XmlSerializerNamespaces namespaces, string encodingStyle, string id, out string s)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            var buffer = new StringBuilder();
            using (var writer = XmlWriter.Create(buffer))
            {
                serializer.Serialize(writer, o, namespaces, encodingStyle, id);
            }

            s = buffer.ToString();
        }
    }
}
