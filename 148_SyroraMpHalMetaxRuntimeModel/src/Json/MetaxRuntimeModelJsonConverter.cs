/*
 * Writes a memory-map export tree as nested JSON objects; reading is not supported and throws.
 * Write opens an outer object and a property named by rootName, then WriteRecursive descends the
 * ExportNode tree captured at construction. Inner nodes become nested objects. Leaves emit their
 * variable through its own ToJson using the stored value format, or else write a string property.
 * A node named Root, compared case-insensitively, adds no object level of its own.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Json {
    using System;
    using System.Linq;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    internal class MetaxRuntimeModelJsonConverter : JsonConverter<MemoryMapContainer> {

        private readonly MemoryMapContainer.ExportNode exportTree;
        private readonly ExportValueFormat valueFormat;
        private readonly string rootName;

        public MetaxRuntimeModelJsonConverter(
            MemoryMapContainer.ExportNode exportTree,
            ExportValueFormat valueFormat,
            string rootName)
        {
            this.exportTree = exportTree;
            this.valueFormat = valueFormat;
            this.rootName = rootName;
        }

        public override MemoryMapContainer Read(
            ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(
            Utf8JsonWriter writer, MemoryMapContainer value, JsonSerializerOptions options)
        {
            // For rootName "Model" and a tree Root → A → leaf x with string "s", the output is
            // {"Model":{"A":{"x":"s"}}}, because the Root level is flattened into the rootName
            // object.
            writer.WriteStartObject();
            writer.WriteStartObject(rootName);
            WriteRecursive(writer, this.exportTree);
            writer.WriteEndObject();
            writer.WriteEndObject();
        }
        private void WriteRecursive(Utf8JsonWriter writer, MemoryMapContainer.ExportNode exportNode) {
            if (exportNode.SubNodes.Any()) {
                // Only the node name decides this, so a Root node at any depth has its children
                // written straight into the enclosing object.
                bool containsRootNode = string.Equals(
                    "Root",
                    exportNode.Name,
                    StringComparison.OrdinalIgnoreCase);
                if (!containsRootNode) {
                    writer.WriteStartObject(exportNode.Name);
                }
                foreach (var subNode in exportNode.SubNodes) {
                    WriteRecursive(writer, subNode.Value);
                }
                if (!containsRootNode) {
                    writer.WriteEndObject();
                }
            }
            else {
                // A childless Root node writes nothing, which leaves the enclosing object empty.
                if (string.Equals(
                    "Root",
                    exportNode.Name,
                    StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // Variable takes precedence over Value, and a leaf with neither writes nothing. No
                // name is written here because the variable writes its own property.
                if (exportNode.Variable != null) {
                    exportNode.Variable.ToJson(this.valueFormat, writer);
                }
                else if(exportNode.Value != null) {
                    // Only string values are handled; any other value type throws, with ValueType
                    // named in the message.
                    switch (exportNode.Value) {
                        case string stringValue:
                            writer.WriteString(exportNode.Name, stringValue);
                            break;
                        default:
                            throw new NotImplementedException(
                                $"Missing value type: {exportNode.ValueType}");
                    }
                }
            }

        }
    }
}
