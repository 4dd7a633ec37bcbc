namespace DispManager.Components.Logging
{
    //string array version has to be used in DynamicTextData
    public interface ILogFormatter
    {
        string Format(string content);
        string Format(string[] content);
    }
}
