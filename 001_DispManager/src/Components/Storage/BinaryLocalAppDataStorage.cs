/*
 * Binary storage for T, kept in the directory that MyAssemblyInfo.ProductDataPath() returns.
 */
using DispManager.Components.Helper;

namespace DispManager.Components.Storage
{
    class BinaryLocalAppDataStorage<T> : BinaryDataStorage<T>
    {
        /// <summary>
        /// Callers supply only the file name and extension, because the base constructor receives
        /// the directory here.
        /// </summary>
        public BinaryLocalAppDataStorage(string fileName, string fileExtension) :
                                         base(MyAssemblyInfo.ProductDataPath(), fileName, fileExtension)
        {           
        }
    }
}
