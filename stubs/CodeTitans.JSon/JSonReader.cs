// Stand-in for CodeTitans.JSon's JSonReader and IJSonObject (the real library is not available):
// parses with System.Text.Json and reads values by key, by index, as int or as text. The game's
// JSON counts only arrays and keeps its texts as JSON strings.
using System.Text.Json;

namespace CodeTitans.JSon
{
    public interface IJSonObject
    {
        IJSonObject this[string name] { get; }
        IJSonObject this[int index] { get; }
        int Count { get; }
        int Int32Value { get; }
        string StringValue { get; }
        bool Contains(string name);
    }

    public sealed class JSonReader
    {
        public IJSonObject ReadAsJSonObject(string input)
        {
            using (JsonDocument document = JsonDocument.Parse(input))
            {
                return new JSonValue(document.RootElement.Clone());
            }
        }
    }

    internal sealed class JSonValue : IJSonObject
    {
        private readonly JsonElement _element;

        public JSonValue(JsonElement element)
        {
            _element = element;
        }

        // A missing key or index throws, as an unguarded read of a bad reply should.
        public IJSonObject this[string name] => new JSonValue(_element.GetProperty(name));

        public IJSonObject this[int index] => new JSonValue(_element[index]);

        public int Count => _element.GetArrayLength();

        public int Int32Value => _element.GetInt32();

        public string StringValue => _element.GetString();

        public bool Contains(string name)
        {
            return _element.TryGetProperty(name, out _);
        }
    }
}
