/*
 * XML storage placed in the folder from Helper.MyAssemblyInfo.ProductDataPath, so callers name
 * only the file and extension.
 */
namespace DispManager.Components.Storage
{
  class XmlAppDataStorage<T> : XmlDataStorage<T>
  {
    #region Public methodes

    public XmlAppDataStorage(string fileName, string fileExtension)
      : base(Helper.MyAssemblyInfo.ProductDataPath(), fileName, fileExtension)
    {
    }
    #endregion
  }
}
