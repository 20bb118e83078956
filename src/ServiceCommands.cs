/*
 * Registry of routed commands for the "Service" command set. Ids are int constants on nested
 * classes, the array holds one slot per id from FirstManual up to Last, ResolveCommand finds a
 * command by constant name through reflection, and EnsureCommand creates commands lazily.
 */
using MiraLor.ResourceManagement;
using System;
using System.Reflection;
using System.Windows.Input;

namespace AutoUpdate
{
    public class ServiceCommands : OfficeCommandsBase
    {
        static void InitAutomaticDescriptors()
        {
        }

        public class ServiceCommandIds : ServiceManualCommandIds
        {
            private const int Base = 0;

            public const int Last = Base + 1;
        }

        public class ServiceManualCommandIds
        {
            public const int FirstManual = 0;
            /// <summary>
            /// Equals FirstManual (0), so both names refer to the same slot.
            /// </summary>
            public const int CancelTextChanges = FirstManual + 0;

            protected const int LastManual = CancelTextChanges + 0;
        }

        /// <summary>
        /// Length is Last − FirstManual = 1 − 0 = 1, leaving a single slot.
        /// </summary>
        static RoutedCommand[] commands = new RoutedCommand[ServiceCommandIds.Last - ServiceCommandIds.FirstManual];

        internal static ICommand ResolveCommand(string str)
        {
            try
            {
                // The ids are constants of ServiceCommandIds and its base class; an unknown name
                // gives a null result.
                FieldInfo id = typeof(ServiceCommandIds).GetField(str, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                return id != null ? commands[(int)id.GetValue(null)] : null;
            }
            catch (ArgumentException) { }
            return null;
        }

        /// <summary>
        /// Creates the command on first request and then returns the cached instance; ids are
        /// offset by FirstManual.
        /// </summary>
        static RoutedCommand EnsureCommand(int cmd)
        {
            if (commands[cmd - ServiceCommandIds.FirstManual] == null)
            {
                commands[cmd - ServiceCommandIds.FirstManual] = new RoutedCommand();
            }
            return commands[cmd - ServiceCommandIds.FirstManual];
        }

        public override string ApplicationCommandsName
        {
            get { return "Service"; }
        }

        /// <summary>
        /// The path "../../../ServiceCommands" is resolved against the current directory. It throws
        /// if the .cs file is not found there.
        /// </summary>
        public override string CodeFilePrefix
        {
            get
            {
                string str = @"../../../" + ApplicationCommandsName + "Commands";

                if (!System.IO.File.Exists(str + ".cs"))
                {
                    throw new Exception("File path has been changed. Adjust path for code generation");
                }

                return str;
            }
        }

        public override void InitializeCommandDescriptors()
        {
            InitAutomaticDescriptors();
        }
    }
}
