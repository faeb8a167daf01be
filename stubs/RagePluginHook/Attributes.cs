// Stand-in for RAGE Plugin Hook's plugin and console attributes (not the real SDK). The host in
// Host.cs reads them: the Plugin attribute names the plugin and the ConsoleCommand methods become
// its typed console commands.
using System;

namespace Rage.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Description { get; set; }
        public string Author { get; set; }
        /// <summary>
        /// "Namespace.Type.Method" of the entry point; without it the host runs the static Main.
        /// </summary>
        public string EntryPoint { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ConsoleCommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ConsoleCommandParameterAttribute : Attribute
    {
        public Type AutoCompleterType { get; set; }
    }
}

namespace Rage.ConsoleCommands.AutoCompleters
{
    /// <summary>
    /// Named by a bool parameter of a console command; the host's typed console needs no completion.
    /// </summary>
    public class ConsoleCommandAutoCompleterBoolean
    {
    }
}
