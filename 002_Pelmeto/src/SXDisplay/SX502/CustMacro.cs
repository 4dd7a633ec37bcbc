/*
 * Holds a macro's command, fixed at construction, and its editable content text.
 */
namespace Pelmeto.SXDisplay.SX502
{
  public class CustMacro
  {
    public string Command { get; private set; }
    public string Content { get; set; }

    public CustMacro(string command)
    {
      this.Command = command;
      return ;
    }
  }
}
