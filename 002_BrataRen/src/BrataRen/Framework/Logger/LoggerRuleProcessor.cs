/*
 * Turns one textual logger rule of the form name=value into a map from log level to on or off for
 * a given category. The value decides whether levels are enabled or disabled. The name is matched
 * to the category by a prefix wildcard, by a leading wildcard that applies to every category, or
 * by the exact category followed by a dot. The text after the match names levels separated by '|',
 * and an empty map means the rule does not concern that category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrataRen.Framework.Logger
{
    public static class LoggerRuleProcessor
    {
#region Private/Internal Methods

        /// <summary>
        /// Maps each level to its lowercase enum name, for example Warning to "warning"; rule level
        /// names must match these exactly, so "Debug" in a rule is not recognized.
        /// </summary>
        private static readonly Dictionary<LogLevel, string> logLevelStringMap = new Dictionary<LogLevel, string>
        {
            { LogLevel.Verbose, LogLevel.Verbose.ToString().ToLower() },
            { LogLevel.Debug, LogLevel.Debug.ToString().ToLower() },
            { LogLevel.Info, LogLevel.Info.ToString().ToLower() },
            { LogLevel.Warning, LogLevel.Warning.ToString().ToLower() },
            { LogLevel.Critical, LogLevel.Critical.ToString().ToLower() },
            { LogLevel.Fatal, LogLevel.Fatal.ToString().ToLower() },
            { LogLevel.Custom, LogLevel.Custom.ToString().ToLower() }
        };
        #endregion Private/Internal Methods

        #region Public/Internal Methods

        /// <summary>
        /// Gets the affected log levels by rule. The rule should be only one category rule because this method is 
        /// called sequentially for every category. So there is no need to use multi category rule. Supports wildcard rules.
        /// </summary>
        /// <returns>
        /// The affected log levels by rule.
        /// </returns>
        /// <param name="i_rule">The category rule that was entered as command line argument.</param>
        /// <param name="i_category">Category of current message.</param>
        public static Dictionary<LogLevel, bool> GetAffectedLogLevelsByRule(string i_rule, string i_category)
        {
            i_rule = i_rule.Trim();

            Dictionary<LogLevel, bool> affectedLogLevels = new Dictionary<LogLevel, bool>();

            // The value must be exactly 0, false, 1 or true in lowercase, and the name may not
            // contain '='; "ui.debug=TRUE" fails and throws below.
            Match match = Regex.Match(i_rule, @"^([^=]+)=(0|false|1|true)$");
            if (!match.Success)
            {
                throw new Exception("Invalid Rule. For example: category.subcategory=true");
            }

            i_rule = match.Groups[1].Value;
            string status = match.Groups[2].Value;
            bool shouldEnable = (status != "0" && status != "false") ? true : false;

            string logLevelsPart = null;
            bool explicitCategoryRule = false;

            // With category "game.ui": rule "game.*.debug" gives index 5 and prefix "game.", which
            // the category starts with, so the level part is "*.debug"; "*.info" gives index 0 and
            // applies to all categories; "game.ui.debug" has no "*." and falls to the
            // exact-category branch.
            int wildcardIndex = i_rule.IndexOf("*.", StringComparison.InvariantCulture);
            if (wildcardIndex > 0)
            {
                string prefix = i_rule.Substring(0, wildcardIndex);
                // The strict length check means a category equal to the prefix never matches, and
                // a non-matching prefix leaves logLevelsPart null, giving an empty map.
                if (prefix.Length < i_category.Length && i_category.Substring(0, prefix.Length) == prefix)
                {
                    logLevelsPart = i_rule.Substring(wildcardIndex);
                }
            }
            else if (wildcardIndex == 0)
            {
                logLevelsPart = i_rule;
            }
            else if (i_rule.Length > i_category.Length && i_rule.Substring(0, i_category.Length + 1) == i_category + ".")
            {
                // Keeps the text after the category with its leading dot, for example
                // ".debug|info" for rule "net.debug|info" and category "net"; TrimStart removes
                // the dot below.
                logLevelsPart = i_rule.Substring(i_category.Length);
                explicitCategoryRule = true;
            }

            if (!string.IsNullOrEmpty(logLevelsPart))
            {
                // If nothing is left after stripping wildcards and dots, an exact-category rule
                // such as "net.*" throws, while a wildcard rule such as "*." switches all seven
                // levels.
                logLevelsPart = logLevelsPart.TrimStart('*', '.');
                if (string.IsNullOrEmpty(logLevelsPart))
                {
                    if (explicitCategoryRule)
                    {
                        throw new Exception(
                            "Invalid rule for Logger. You should also enter a log level at the end of rule. " + 
                                    "For Example: logcategory.debug|info|verbose");
                    }
                    affectedLogLevels.Add(LogLevel.Verbose, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Debug, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Info, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Warning, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Critical, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Fatal, shouldEnable);
                    affectedLogLevels.Add(LogLevel.Custom, shouldEnable);
                }
                else
                {
                    string[] rules = logLevelsPart.IndexOf("|", StringComparison.InvariantCulture) > -1
                                        ? logLevelsPart.Split('|')
                                        : new[] { logLevelsPart };
                    for (int i = 0, length = rules.Length; i < length; ++i)
                    {
                        // Unknown names are skipped silently, but a repeated name such as
                        // "debug|debug" makes Dictionary.Add throw an ArgumentException.
                        if (logLevelStringMap.Values.Contains(rules[i]))
                        {
                            affectedLogLevels.Add(
                                logLevelStringMap.FirstOrDefault(x => x.Value == rules[i]).Key,
                                shouldEnable
                            );
                        }
                    }
                }
            }

            return affectedLogLevels;
        }
        #endregion Public/Internal Methods
    }
}
