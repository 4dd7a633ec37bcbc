/*
 * Parses a string and exposes the resulting data, its descriptor and the error text.
 */
namespace DispManager.Components.ExternalData
{
    internal interface IExtDataParser
    {
        bool Parse(string data);
        string Error { get; }
        string DataDescriptor { get; }
        object Data { get; }
    }
}
