// Stand-in for Opencoding TouchConsole Pro (debug console, outside code): registers the [CommandHandler] methods and
// runs a typed command line against them, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
    }

    public static class CommandHandlers
    {
        private static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        // Registers every static method of the type marked [CommandHandler], public or not, under its own name.
        public static void RegisterCommandHandlers(Type type)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(typeof(CommandHandlerAttribute), false))
                {
                    Commands[method.Name] = method;
                }
            }
        }

        // Runs "Name arg1 arg2 ..." (a leading '/' is allowed, "quoted words" keep their spaces); false with an error
        // line for an unknown command or arguments that do not fit its parameters.
        internal static bool Run(string line)
        {
            List<string> words = Split(line.Trim().TrimStart('/'));
            if (words.Count == 0)
            {
                return false;
            }
            MethodInfo method;
            if (!Commands.TryGetValue(words[0], out method))
            {
                Host.Notice("Console: unknown command '" + words[0] + "'");
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            if (words.Count - 1 > parameters.Length)
            {
                Host.Notice("Console: " + method.Name + " takes at most " + parameters.Length + " argument(s)");
                return false;
            }
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameter = parameters[i];
                if (i + 1 < words.Count)
                {
                    if (!TryConvert(words[i + 1], parameter.ParameterType, out args[i]))
                    {
                        Host.Notice("Console: '" + words[i + 1] + "' is not a " + parameter.ParameterType.Name + " for " + parameter.Name);
                        return false;
                    }
                }
                else if (parameter.HasDefaultValue)
                {
                    args[i] = parameter.DefaultValue;
                }
                else
                {
                    Host.Notice("Console: " + method.Name + " needs " + parameter.Name + " (" + parameter.ParameterType.Name + ")");
                    return false;
                }
            }
            try
            {
                method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                Host.Notice("Console: " + method.Name + " failed: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                return false;
            }
            return true;
        }

        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false;
            bool any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                    }
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        private static bool TryConvert(string word, Type type, out object value)
        {
            value = null;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                value = word;
                return true;
            }
            if (type == typeof(bool))
            {
                string w = word.ToLowerInvariant();
                bool yes = w == "true" || w == "1" || w == "yes" || w == "on";
                bool no = w == "false" || w == "0" || w == "no" || w == "off";
                value = yes;
                return yes || no;
            }
            if (type.IsEnum)
            {
                object e;
                bool ok = Enum.TryParse(type, word, true, out e);
                value = e;
                return ok;
            }
            try
            {
                value = Convert.ChangeType(word, type, inv);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
