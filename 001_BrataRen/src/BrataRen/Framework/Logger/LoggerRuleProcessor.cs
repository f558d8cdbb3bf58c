/*
 * Parses one logger rule of the form name=state and reports which log levels it switches on or off
 * for a given category. The left side can target any category ('*.' at the start), categories
 * beginning with a prefix ('prefix*.'), or exactly the given category ('category.levels'). Only a
 * matching rule yields entries. The result maps each named level to the rule's state and is empty
 * when the rule does not apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrataRen.Framework.Logger {

   public static class LoggerRuleProcessor {

      /// <summary>
      /// Lower-case name of every level, used to match the level list written in a rule such as
      /// 'debug|info'.
      /// </summary>
      private static readonly Dictionary<LogLevel, string> logLevelStringMap = new Dictionary<LogLevel, string>() {
         { LogLevel.Verbose,   LogLevel.Verbose.ToString().ToLower() },
         { LogLevel.Debug,     LogLevel.Debug.ToString().ToLower() },
         { LogLevel.Info,      LogLevel.Info.ToString().ToLower() },
         { LogLevel.Warning,   LogLevel.Warning.ToString().ToLower() },
         { LogLevel.Critical,  LogLevel.Critical.ToString().ToLower() },
         { LogLevel.Fatal,     LogLevel.Fatal.ToString().ToLower() },
         { LogLevel.Custom,    LogLevel.Custom.ToString().ToLower() }
      };

      public static Dictionary<LogLevel, bool> GetAffectedLogLevelsByRule(string i_rule, string i_category) {
         // Only surrounding whitespace is trimmed, so spaces inside the rule become part of the
         // names and stop them matching.
         i_rule = i_rule.Trim();
         Dictionary<LogLevel, bool> affectedLogLevels = new Dictionary<LogLevel, bool>();

         // The state must be exactly 0, false, 1 or true (case-sensitive), and the left side must
         // be non-empty and contain no '='; anything else throws.
         Match match = Regex.Match(i_rule, @"^([^=]+)=(0|false|1|true)$");

         if (!match.Success) {
            throw new Exception("Invalid Rule. For example: category.subcategory=true");
         }

         i_rule = match.Groups[1].Value;
         string argState = match.Groups[2].Value;
         bool isEnabled = argState == "0" || argState == "false" ? false : true;

         string logLevelsOfRuleStr = null;
         bool categoryManagedManually = false;

         // Prefix case: for 'net*.debug' with category 'net.http', categoryStr is 'net', which is
         // shorter than 'net.http' and starts it, so the level part becomes '*.debug'. A category
         // exactly equal to the prefix is not matched because the length check is strict.
         int starDotIndex = i_rule.IndexOf("*.", StringComparison.CurrentCulture);
         if (starDotIndex > 0) {
            string categoryStr = i_rule.Substring(0, starDotIndex);
            if (categoryStr.Length < i_category.Length && i_category.Substring(0, categoryStr.Length) == categoryStr) {
               logLevelsOfRuleStr = i_rule.Substring(starDotIndex);
            }
         }
         else if (starDotIndex == 0) {
            // A rule starting with '*.' applies to every category.
            logLevelsOfRuleStr = i_rule;
         }
         else if (i_rule.Length > i_category.Length && i_rule.Substring(0, i_category.Length + 1) == i_category + ".") {
            logLevelsOfRuleStr = i_rule.Substring(i_category.Length);
            categoryManagedManually = true;
         }

         if (!string.IsNullOrEmpty(logLevelsOfRuleStr)) {

            // Strips the leading '*' and '.' characters left over from the match so that only the
            // level list remains.
            logLevelsOfRuleStr = logLevelsOfRuleStr.TrimStart('*', '.');

            if (string.IsNullOrEmpty(logLevelsOfRuleStr)) {
               // A category rule with nothing after the dot, such as 'net.', names no levels and
               // is rejected. A wildcard with no levels ('*.' or 'net*.') instead applies to all
               // levels.
               if (categoryManagedManually) {
                  throw new Exception("Invalid rule for Logger. You should also enter a log level at the end of rule. For Example: logcategory.debug|info|verbose");
               }

               affectedLogLevels.Add(LogLevel.Verbose,   isEnabled);
               affectedLogLevels.Add(LogLevel.Debug,     isEnabled);
               affectedLogLevels.Add(LogLevel.Info,      isEnabled);
               affectedLogLevels.Add(LogLevel.Warning,   isEnabled);
               affectedLogLevels.Add(LogLevel.Critical,  isEnabled);
               affectedLogLevels.Add(LogLevel.Fatal,     isEnabled);
               affectedLogLevels.Add(LogLevel.Custom,    isEnabled);
            }
            else {
               // Levels are separated by '|' and compared case-sensitively with the lower-case
               // map, so unknown or capitalised names are silently skipped. A name repeated in the
               // list makes Add throw on the duplicate key.
               string[] rules = logLevelsOfRuleStr.IndexOf("|", StringComparison.CurrentCulture) > -1 ?
                  logLevelsOfRuleStr.Split('|') : new string[] { logLevelsOfRuleStr };

               for (int i = 0, iLen = rules.Length; i < iLen; i++) {
                  if (logLevelStringMap.Values.Contains(rules[i])) {
                     affectedLogLevels.Add(logLevelStringMap.FirstOrDefault(x => x.Value == rules[i]).Key, isEnabled);
                  }
               }
            }
         }

         return affectedLogLevels;
      }
   }
}
