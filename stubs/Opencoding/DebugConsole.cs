// Stand-in for Opencoding TouchConsole Pro (debug console, outside code): the console window, opened by the game and
// fed typed command lines by the player, written from the game's callers.
using Opencoding.CommandHandlerSystem;
using UnityEngine;

namespace Opencoding.Console
{
    public class DebugConsole
    {
        private static readonly DebugConsole _instance = new DebugConsole();

        public static DebugConsole Instance { get { return _instance; } }

        public void ShowConsoleInstantly()
        {
            Host.Notice("Debug console opened");
        }

        // The player's typed line, e.g. "SubmitScore 120 board_1", run as a registered command.
        public static bool RunCommand(string line)
        {
            return CommandHandlers.Run(line);
        }
    }
}
