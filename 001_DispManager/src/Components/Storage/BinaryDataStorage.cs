/*
 * Saves and restores one object of type T as a binary file at Path/FileName.FileExtension using
 * BinaryFormatter. Store creates the folder if it is missing and overwrites the file, and Load
 * restricts deserialization through StorageTypeBinder. Both report failure by returning false with
 * the exception message in ErrorMessage and clear the message on success. The only exception they
 * throw is from Store when given a null object.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DispManager.Components.Storage
{
  class BinaryDataStorage<T>
  {
    #region Public methods

    public BinaryDataStorage(string path, string fileName, string fileExtension)
    {
      if (path == null)
       throw new ArgumentNullException("path");

      if (fileName == null)
        throw new ArgumentNullException("fileName");

      if (fileExtension == null)
        throw new ArgumentNullException("fileExtension");

      this.Path = path;
      this.FileName = fileName;
      this.FileExtension = fileExtension;

      // Example: path "data", name "plan" and extension "dat" give data\plan.dat on Windows. An
      // empty extension still leaves a trailing dot.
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

    #endregion

    #region Public methods

    public bool Store(T storageObject)
    {
      if (storageObject == null)
        throw new ArgumentNullException("storageObject");

      try
      {
        // create storage directory, if not already created
        if (!Directory.Exists(Path))
          Directory.CreateDirectory(Path);

        // FileMode.Create replaces any existing file before serialization begins.
        using (FileStream fileStream = new FileStream(FilePath, FileMode.Create))
        {
          BinaryFormatter formatter = new BinaryFormatter();

          // serialize data to file
          formatter.Serialize(fileStream, storageObject);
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
      // Set before the try, so the out parameter is default(T) on every failure.
      storageObject = default(T);

      try
      {
        // A missing file throws here and comes back as false; ShiftPlanStorage.Load relies on that
        // to keep its defaults.
        using (FileStream fileStream = new FileStream(FilePath, FileMode.Open))
        {
          // The binder is set before Deserialize, so every type named in the stream is checked. A
          // rejected type throws SerializationException, which is also reported as false.
          BinaryFormatter formatter = new BinaryFormatter();

          // only allow the types of the stored data
          formatter.Binder = new StorageTypeBinder();

          // deserialize data from file
          storageObject = (T)formatter.Deserialize(fileStream);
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

  /// <summary>
  /// Restricts deserialization to types of this program and basic system types.
  /// </summary>
  class StorageTypeBinder : SerializationBinder
  {
    /// <summary>
    /// Type.GetType with false returns null for a type it cannot find. That null and any disallowed
    /// type both end deserialization with SerializationException.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(typeName + ", " + assemblyName, false);

      if (type == null || !IsAllowed(type))
        throw new SerializationException("Type not allowed: " + typeName);

      return type;
    }

    /// <summary>
    /// Arrays and generics are allowed only when their element and argument types are allowed too.
    /// Delegates are never allowed; enums, plain values such as the serial port's StopBits, always are.
    /// </summary>
    private static bool IsAllowed(Type type)
    {
      // Example: Dictionary<DayOfWeek, ShiftData[]> passes. DayOfWeek is an enum, ShiftData[] has
      // an element type from this assembly, and Dictionary is in System.Collections.Generic in the
      // assembly that defines object.
      if (type.HasElementType)
        return IsAllowed(type.GetElementType());

      if (type.IsGenericType && type.GetGenericArguments().Any(arg => !IsAllowed(arg)))
        return false;

      if (typeof(Delegate).IsAssignableFrom(type))
        return false;

      if (type.IsEnum || type.Assembly == typeof(StorageTypeBinder).Assembly)
        return true;

      // Only the System and System.Collections.Generic namespaces of the assembly that defines
      // object pass. System.DelegateSerializationHolder is excluded by name because that is the
      // form delegates take in a binary stream.
      return type.Assembly == typeof(object).Assembly &&
             (type.Namespace == "System" || type.Namespace == "System.Collections.Generic") &&
             type.FullName != "System.DelegateSerializationHolder";
    }
  }
}
