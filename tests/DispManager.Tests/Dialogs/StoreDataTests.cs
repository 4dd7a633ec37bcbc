/*
 * Checks the store page's validation through the IDataErrorInfo pattern. The indexer, keyed by
 * property name, returns null for an existing folder and a message otherwise, and Error reports an
 * empty path.
 */
using System;
using System.IO;
using DispManager.DisplayWizard.Data;
using Xunit;

namespace DispManager.Tests.Dialogs
{
    public class StoreDataTests
    {
        // The store pages of both wizards bind the path with ValidatesOnDataErrors.
        [Fact]
        public void StorePageAcceptsOnlyAnExistingFolder()
        {
            StoreData data = new StoreData();

            data.FilePath = Path.GetTempPath();
            Assert.Null(data["FilePath"]);

            // A GUID-named folder under the temp path, which does not exist.
            data.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.Equal("The folder does not exist.", data["FilePath"]);

            data.FilePath = "";
            // The empty path is reported through the object-wide Error.
            Assert.Equal("Please enter a folder.", data.Error);
        }
    }
}
