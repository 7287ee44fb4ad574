// Stand-in for the chat command library's API (AtlyssCommandLib.API): providers, commands, aliases, callers.
using Mirror;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AtlyssCommandLib.API
{
    public delegate bool CommandCallback(Caller caller, string[] args);

    public enum ChatCommandType { ClientSide, HostOnly }

    public sealed class CommandOptions
    {
        public ChatCommandType chatCommandType;
        public CommandOptions(ChatCommandType chatCommandType = ChatCommandType.ClientSide) { this.chatCommandType = chatCommandType; }
    }

    /// <summary>Who ran a command.</summary>
    public sealed class Caller
    {
        public bool isHost;
        public Caller(bool isHost) { this.isHost = isHost; }
    }

    public sealed class ModCommand
    {
        public readonly string name, help, detailedHelp;
        public readonly CommandCallback callback;
        public readonly CommandOptions options;

        internal ModCommand(string name, string help, string detailedHelp, CommandCallback callback, CommandOptions options)
        {
            this.name = name; this.help = help; this.detailedHelp = detailedHelp; this.callback = callback; this.options = options;
        }
    }

    public sealed class CommandProvider
    {
        public readonly string prefix, header;
        private readonly Dictionary<string, ModCommand> _commands = new(StringComparer.OrdinalIgnoreCase);

        public CommandProvider(string prefix, string header) { this.prefix = prefix; this.header = header; }

        public ModCommand? RegisterCommand(string command, string help, CommandCallback callback, CommandOptions? options = null)
            => RegisterCommand(command, help, "", callback, options);

        /// <summary>Null when the name is taken.</summary>
        public ModCommand? RegisterCommand(string command, string help, string detailedHelp, CommandCallback callback, CommandOptions? options = null)
        {
            if (_commands.ContainsKey(command)) { CommandLibPlugin.Log?.LogWarning($"/{prefix} {command} is already registered"); return null; }
            return _commands[command] = new ModCommand(command, help, detailedHelp, callback, options ?? new CommandOptions());
        }

        public void RegisterAlias(string alias, ModCommand? command)
        {
            if (command != null && !_commands.TryAdd(alias, command)) CommandLibPlugin.Log?.LogWarning($"/{prefix} {alias} is already registered");
        }

        public void RegisterAlias(string[] aliases, ModCommand? command)
        {
            foreach (string alias in aliases) RegisterAlias(alias, command);
        }

        private string HelpLine(ModCommand c) => $"/{prefix} {c.name} - {c.help}" + (c.detailedHelp.Length > 0 ? "\n" + c.detailedHelp : "");

        internal void Run(Caller caller, string[] words)
        {
            if (words.Length == 0 || !_commands.TryGetValue(words[0], out ModCommand? command))
            {
                Utils.NotifyCaller(caller, string.Join("\n", _commands.Values.Distinct().Select(c => $"/{prefix} {c.name} - {c.help}").Prepend(header)));
                return;
            }
            if (command.options.chatCommandType == ChatCommandType.HostOnly && !caller.isHost)
            {
                Utils.NotifyCaller(caller, $"/{prefix} {command.name} can only be used by the host.", Color.red);
                return;
            }

            bool done;
            try { done = command.callback(caller, words[1..]); }
            catch (Exception e)
            {
                CommandLibPlugin.Log.LogError($"/{prefix} {command.name} failed: {e}");
                done = false;
            }
            if (!done) Utils.NotifyCaller(caller, HelpLine(command));
        }
    }

    public static class Utils
    {
        private static readonly Dictionary<string, CommandProvider> _providers = new(StringComparer.OrdinalIgnoreCase);

        public static void RegisterProvider(CommandProvider provider)
        {
            if (!_providers.TryAdd(provider.prefix, provider)) CommandLibPlugin.Log?.LogError($"A command provider for /{provider.prefix} is already registered");
        }

        /// <summary>Prints to the local chat box, coloured unless the colour is left default.</summary>
        public static void NotifyCaller(Caller caller, string message, Color color = default)
        {
            if (color != default) message = $"<color=#{Hex(color.r)}{Hex(color.g)}{Hex(color.b)}>{message}</color>";
            ChatBehaviour._current.New_ChatMessage(message);
        }

        private static string Hex(float v) => ((int)Math.Round(Mathf.Clamp01(v) * 255f)).ToString("X2");

        /// <summary>Runs a typed line when its first word is a provider's prefix; says whether it did.</summary>
        internal static bool TryRun(string line)
        {
            if (line == null || !line.StartsWith('/')) return false;
            string[] words = line[1..].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !_providers.TryGetValue(words[0], out CommandProvider? provider)) return false;
            provider.Run(new Caller(NetworkServer.active), words[1..]);
            return true;
        }
    }
}
