/*
 * Builds the editor's syntax-highlighting scheme for SX502 text. The constructor copies the
 * device's format and macro command lists and sets default brushes; callers may then replace the
 * lists or brushes, or attach CustomMacros. Each read of Scheme assembles a fresh DecorationScheme
 * from the current state. It adds one string decoration for each non-null command list, one for
 * the custom macro commands, and a regex decoration for $G codes, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelmeto.SXDisplay.SX502;

namespace Pelmeto.SXEditor.Decorations
{
    public class DecorationSchemeSX502
    {
        private Brush _formatCmdBrush;
        private Brush _macroCmdBrush;
        private Brush _customMacrosBrush;

        /// <summary>
        /// Constructor to create a decoration scheme from command strings.
        /// </summary>
        public DecorationSchemeSX502()
        {
            Name = "SX502";
            // The lists are copied, so editing FormatCmds or MacroCmds does not change the shared
            // SX502Cmd collections.
            FormatCmds = new List<string>(SX502Cmd.formatCmds);

            MacroCmds = new List<string>(SX502Cmd.macroCmds);

            FormatCmdsBrush = new SolidColorBrush(Colors.Blue);
            MacroCmdsBrush = new SolidColorBrush(Color.FromRgb(42,145,175));
            // By default, macro commands and custom macros get the same color.
            CustomMacrosBrush = new SolidColorBrush(Color.FromRgb(42, 145, 175));
        }


        /// <summary>
        /// Name of decoration scheme
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Format commands
        /// </summary>
        public List<string> FormatCmds
        {
            get;
            set;
        }

        /// <summary>
        /// Macro commands
        /// </summary>
        public List<string> MacroCmds
        {
            get;
            set;
        }

        /// <summary>
        /// Custom macros
        /// </summary>
        public ICustomMacros CustomMacros
        {
            get;
            set;
        }

        /// <summary>
        /// Format command brush
        /// </summary>
        public Brush FormatCmdsBrush
        {
            get
            {
                return _formatCmdBrush;
            }
            set
            {
                // Null is rejected, so Scheme never hands a null brush to a decoration.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _formatCmdBrush = value;
            }
        }

        /// <summary>
        /// Macro commands brush
        /// </summary>
        public Brush MacroCmdsBrush
        {
            get
            {
                return _macroCmdBrush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _macroCmdBrush = value;
            }
        }

        /// <summary>
        /// Custom macro brush
        /// </summary>
        public Brush CustomMacrosBrush
        {
            get
            {
                return _customMacrosBrush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _customMacrosBrush = value;
            }
        }


    
        /// <summary>
        /// Get device specific decoration scheme.
        /// </summary>
        public DecorationScheme Scheme
        {
            get
            {
                // A new object is built on each read, so changes made to a returned scheme are not
                // kept here.
                DecorationScheme decorationScheme = new DecorationScheme();
                decorationScheme.Name = Name;
                MultiStringDecoration decoration;
                // Format commands
                if (FormatCmds != null)
                {
                    decoration = new MultiStringDecoration();
                    // The strings are copied at read time, so later edits to FormatCmds do not
                    // reach a scheme already returned.
                    decoration.Strings.AddRange(FormatCmds);
                    decoration.Brush = FormatCmdsBrush;
                    decorationScheme.Decorations.Add(decoration);
                }
                // Macro commands
                if (MacroCmds != null)
                {
                    decoration = new MultiStringDecoration();
                    decoration.Strings.AddRange(MacroCmds);
                    decoration.Brush = MacroCmdsBrush;
                    decorationScheme.Decorations.Add(decoration);
                }
                // Custom macros
                if (CustomMacros != null)
                {
                    decoration = new MultiStringDecoration();
                    decoration.Brush = CustomMacrosBrush;
                    // Get commands of macro
                    for (int i = 0; i < CustomMacros.MacroCount; i++)
                    {
                        // Only the macro command strings are highlighted, not their contents. They
                        // are read by index up to MacroCount as it is when Scheme is read.
                        decoration.Strings.Add(CustomMacros.GetCommand(i));
                    }
                    decorationScheme.Decorations.Add(decoration);
                }

                // Decoration for GAt$2 commands ($G0001)
                RegexDecoration regexDecoration = new RegexDecoration();
                regexDecoration.RegexString = @"\u0024G[0-9]{4}";
                // These codes use the same brush as the format commands.
                regexDecoration.Brush = FormatCmdsBrush;
                decorationScheme.Decorations.Add(regexDecoration);

                return decorationScheme;
            }
        }    /* End of public DecorationScheme Scheme */


    } /* End of Class DecorationSchemeSX502 */
} /* End of Namespace */
