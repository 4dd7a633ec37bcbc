using System;
using System.Text;
using System.Resources;
using System.Windows.Input;
using DispManager.WizardBase;


namespace DispManager.Commands
{
   /// <summary>
   /// Commands, spezifisch für den DisplayType FixTextDisplay
   /// </summary>
   public static class FixTextCommands
   {
      /// <summary>
      /// Kommando zum Umschalten des FixTextModus
      /// <para>
      /// Parameter: bool
      /// </para>
      /// </summary>
      public static RoutedUICommand ToggleFixTextMode
      {
         get { return _toggleFixTextMode; }
      }
      /// <summary>
      /// Each command is created once in the static constructor and exposed read-only, so bindings
      /// and command sources refer to the same instance.
      /// </summary>
      private static RoutedUICommand _toggleFixTextMode;


      /// <summary>
      /// Löschen eines Eintrags
      /// <para>
      /// Parameter: PreviewCollection, Index(int)
      /// </para>
      /// </summary>
      public static RoutedUICommand Delete
      {
         get { return _delete; }
      }
      /// <summary>
      /// The parameters listed in each summary are expected from the caller; nothing in this class
      /// checks them.
      /// </summary>
      private static RoutedUICommand _delete;


      /// <summary>
      /// Hinzufügen eines Eintrags
      /// <para>
      /// Parameter: PreviewCollection, Index(int), Value(string)
      /// </para>
      /// </summary>
      public static RoutedUICommand Add
      {
         get { return _add; }
      }
      private static RoutedUICommand _add;



      /// <summary>
      /// Verschieben eines oder mehrere Einträge
      /// <para>
      /// Parameter: PreviewCollection, SrcIndex(int), SrcRange(int), DestIndex(int)
      /// </para>
      /// </summary>
      public static RoutedUICommand Move
      {
         get { return _move; }
      }
      private static RoutedUICommand _move;


      /// <summary>
      /// Tauschen zweier benachbarter Einträge
      /// <para>
      /// Parameter: PreviewCollection, Index1(int), Index2(int)
      /// </para>
      /// </summary>
      public static RoutedUICommand Swap
      {
         get { return _swap; }
      }
      private static RoutedUICommand _swap;


      /// <summary>
      /// Bewegt den Preview-Pointer zum nächsten Eintrag
      /// </summary>
      public static RoutedUICommand Next
      {
         get { return _next; }
      }
      private static RoutedUICommand _next;


      /// <summary>
      /// Bewegt den Preview-Pointer zum vorherigen Eintrag
      /// </summary>
      public static RoutedUICommand Previous
      {
         get { return _previous; }
      }
      private static RoutedUICommand _previous;

      /// <summary>
      /// Bewegt den Preview-Pointer zum ersten Eintrag
      /// </summary>
      public static RoutedUICommand First
      {
         get { return _first; }
      }
      private static RoutedUICommand _first;

      /// <summary>
      /// Bewegt den Preview-Pointer zum letzten Eintrag
      /// </summary>
      public static RoutedUICommand Last
      {
         get { return _last; }
      }
      private static RoutedUICommand _last;

      /// <summary>
      /// The resource manager has to exist before the commands are created, because their display
      /// texts are read through it.
      /// </summary>
      private static ResourceManager _res;


      /// <summary>
      /// The static constructor runs before the first access to any command, so no getter can
      /// return null.
      /// </summary>
      static FixTextCommands()
      {
         _res = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.FixTextCommandsRes",
                                                      typeof(App).Assembly);

         // The second argument is the command name and stays fixed, while the first is the
         // localized display text from the resources.
         _toggleFixTextMode = new RoutedUICommand(_res.GetString("toggleFixTextMode_Text"), "ToggleFixTextMode", typeof(FixTextCommands));
         _delete = new RoutedUICommand(_res.GetString("delete_Text"), "Delete", typeof(FixTextCommands));
         _add = new RoutedUICommand(_res.GetString("add_Text"), "Add", typeof(FixTextCommands));
         _move = new RoutedUICommand(_res.GetString("move_Text"), "Move", typeof(FixTextCommands));
         _swap = new RoutedUICommand(_res.GetString("swap_Text"), "Swap", typeof(FixTextCommands));
         _next = new RoutedUICommand(_res.GetString("next_Text"), "Next", typeof(FixTextCommands));
         _previous = new RoutedUICommand(_res.GetString("previous_Text"), "Previous", typeof(FixTextCommands));
         _first = new RoutedUICommand(_res.GetString("first_Text"), "First", typeof(FixTextCommands));
         _last = new RoutedUICommand(_res.GetString("last_Text"), "Last", typeof(FixTextCommands));
      }
   }
}
