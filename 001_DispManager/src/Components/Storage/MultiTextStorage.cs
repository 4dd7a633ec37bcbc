/*
 * Reads and writes a MultiTextData list as XML at a path given with each call. Both methods return
 * false and keep the exception message in ErrorMsg instead of throwing. ErrorMsg is not cleared on
 * success, so it only has meaning after a false result.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace DispManager.Components.Storage
{
  class MultiTextStorage
  {
    #region Private members
    private MultiTextData _textData = new MultiTextData();
    private string _errorMsg = "";
    #endregion

    #region Public constructors

    public MultiTextStorage()
    {
    }
    #endregion

    #region Public properties

    public MultiTextData TextData
    {
      get
      {
        return _textData;
      }
      set
      {
        // Null is rejected. A failed Load keeps the previous value, because the assignment only
        // happens after Deserialize returns.
        if (value == null)
          throw new ArgumentNullException();

        _textData = value;
      }
    }

    public string ErrorMsg
    {
      get
      {
        return _errorMsg;
      }
    }
    #endregion

    #region Public methodes

    /// <summary>
    /// Write xml data to file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns>true: store ok, false: error</returns>
    public bool Store(string filePath)
    {
      try
      {
        XmlSerializer serializer = new XmlSerializer(typeof(MultiTextData));

        // FileMode.Create replaces an existing file. Unlike XmlDataStorage, no folder is created
        // here, so a missing folder gives false.
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
        {
          serializer.Serialize(fileStream, TextData);
          fileStream.Close();
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Read xml data from file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns>true: read ok, false: error</returns>
    public bool Load(string filePath)
    {
      try
      {
        XmlSerializer deserializer = new XmlSerializer(typeof(MultiTextData));
        using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
        {
          // With no resolver, the reader cannot load external entities or DTDs that the file
          // refers to.
          XmlTextReader xmlMsg = new XmlTextReader(fileStream);
          xmlMsg.XmlResolver = null;      // no external entities
          xmlMsg.Normalization = false;   // no chack of xml spez
          TextData = (MultiTextData)deserializer.Deserialize(xmlMsg);
          fileStream.Close();
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        return false;
      }

      return true;
    }
    #endregion
  }
}
