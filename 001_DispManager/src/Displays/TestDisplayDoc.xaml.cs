/*
 * Shows a document whose data context is a TestData object filled with fixed sample strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DispManager.Components;


namespace DispManager.Displays
{
   /// <summary>
   /// Interaction logic for TestDisplayDoc.xaml
   /// </summary>
   public partial class TestDisplayDoc : DispManagerDoc
   {
      #region Konstruktoren

      public TestDisplayDoc()
      {
         InitializeComponent();

         TestData testData = new TestData();
         testData.Name = "Name of TestData";
         testData.Type = "Type of TestData";
         // DataContext is set after InitializeComponent, and data bindings in this element resolve
         // against testData.
         this.DataContext = testData;
      }

      #endregion Konstruktoren
   }
}
