using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Command line options by name: "-reset", "/reset" and "--reset" all give the key "reset";
    /// "-name=value" or "-name:value" also keeps the value. Other arguments are skipped.
    /// </summary>
    public class Arguments : Dictionary<string, string>
    {
        public Arguments(IList<string> args) : base(StringComparer.OrdinalIgnoreCase)
        {
            foreach (string arg in args)
            {
                if (string.IsNullOrEmpty(arg) || (arg[0] != '-' && arg[0] != '/'))
                {
                    continue;
                }
                string option = arg.TrimStart('-', '/');
                int split = option.IndexOfAny(new[] { '=', ':' });
                this[split < 0 ? option : option.Substring(0, split)] = split < 0 ? null : option.Substring(split + 1);
            }
        }
    }
}
