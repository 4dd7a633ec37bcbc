/*
 * Saves and restores one object of type T as an XML file at Path/FileName.FileExtension with
 * XmlSerializer. Store creates the folder if it is missing and overwrites the file. Both methods
 * return false and set ErrorMessage on failure, clear it on success, and throw only when Store
 * gets a null object.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace DispManager.Components.Storage
{
  class XmlDataStorage<T>
  {
    #region Public methods

    public XmlDataStorage(string path, string fileName, string fileExtension)
    {
      if (path == null)
        throw new ArgumentNullException("path");

      if (fileName == null)
        throw new ArgumentNullException("fileName");

      if (fileExtension == null)
        throw new ArgumentNullException("fileExtension");

      Path = path;
      FileName = fileName;
      FileExtension = fileExtension;

      FilePath = System.IO.Path.Combine(Path, FileName + "." + FileExtension);

      ErrorMessage = "";
    }
    #endregion

    #region Public properties

    public string Path
    {
      get;
      private set;
    }

    public string FileName
    {
      get;
      private set;
    }

    public string FileExtension
    {
      get;
      private set;
    }

    public string FilePath
    {
      get;
      private set;
    }

    public string ErrorMessage
    {
      get;
      private set;
    }

    public bool Store(T storageObject)
    {
      if (storageObject == null)
        throw new ArgumentNullException("storageObject");

      try
      {
        // create storage directory, if not already created
        if (!Directory.Exists(Path))
          Directory.CreateDirectory(Path);

        using (FileStream fileStream = new FileStream(FilePath, FileMode.Create))
        {
          // The serializer is built for the runtime type, while Load uses typeof(T). Both agree
          // when the stored object is exactly a T.
          XmlSerializer serializer = new XmlSerializer(storageObject.GetType());

          // serialize data to file
          serializer.Serialize(fileStream, storageObject);
        }
      }
      catch (Exception ex)
      {
        ErrorMessage = ex.Message;
        return false;
      }

      ErrorMessage = "";
      return true;
    }

    public bool Load(out T storageObject)
    {
      storageObject = default(T);

      try
      {
        // A missing file or malformed XML ends in the catch and yields false with default(T).
        using (FileStream fileStream = new FileStream(FilePath, FileMode.Open))
        {
          XmlSerializer deserializer = new XmlSerializer(typeof(T));

          // deserialize data from file
          storageObject = (T)deserializer.Deserialize(fileStream);
        }
      }
      catch (Exception ex)
      {
        ErrorMessage = ex.Message;
        return false;
      }

      ErrorMessage = "";
      return true;
    }

    #endregion
  }
}
