/*
 * An XML-serializable list of texts: the root element is MultiTextData, and each string is a Text
 * element inside one MultiText element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DispManager.Components.Storage
{
  [XmlRoot("MultiTextData")]
  public class MultiTextData
  {
    #region Public constructors

    public MultiTextData()
    {
      TextList = new List<string>();
    }
    #endregion

    #region Public properties

    [XmlArray("MultiText")]
    [XmlArrayItem("Text")]
    public List<string> TextList;
    #endregion
  }
}
