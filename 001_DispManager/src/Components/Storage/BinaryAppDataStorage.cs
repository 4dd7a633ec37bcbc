/*
 * Binary storage placed in the folder from Helper.MyAssemblyInfo.ProductDataPath, so callers give
 * only a file name and extension.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace DispManager.Components.Storage
{
  class BinaryAppDataStorage<T> : BinaryDataStorage<T>
  {
    #region Public met

    public BinaryAppDataStorage(string fileName, string fileExtension)
      : base(Helper.MyAssemblyInfo.ProductDataPath(), fileName, fileExtension)
    {
    }
    #endregion
  }
}
