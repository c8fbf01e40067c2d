/*
 * Reads a model's channel counts from Module.ini and writes ID-tagged lines to standard error.
 * LoadModuleINI walks every line once, and inSection marks whether the current lines sit under the
 * model's header, so only key=value lines there change io.module.
 */
using System;
using System.IO;

namespace LANNOTRA
{
    public static class Document
    {
        /// <summary>
        /// Fills io.module's channel counts from the [ID] section of Module.ini, which lies beside
        /// this assembly. It returns false, changing nothing, for a model the file does not hold.
        /// </summary>
        public static bool LoadModuleINI(string ID, ref CIO io)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Document).Assembly.Location), "Module.ini");
            bool inSection = false;
            bool found = false;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.StartsWith("["))
                {
                    // Only an exact, case-sensitive header match opens the section, and any other
                    // header closes it.
                    inSection = (text == "[" + ID + "]");
                    if (inSection)
                    {
                        found = true;
                        // Counts are zeroed on entry, so a kind that the section omits reads 0; if
                        // the header appears twice, the later section wins.
                        io.module.aiCh = io.module.aoCh = io.module.diCh = 0;
                        io.module.doCh = io.module.cfCh = io.module.pwmCh = 0;
                    }
                }
                else if (inSection && text.IndexOf('=') > 0)
                {
                    string[] values = text.Split('=');
                    // The value is converted before the key is checked, so any key=value line in
                    // the section must hold a whole number that fits a short, or this throws.
                    short count = Convert.ToInt16(values[1].Trim());
                    switch (values[0].Trim())
                    {
                        case "AI": io.module.aiCh = count; break;
                        case "AO": io.module.aoCh = count; break;
                        case "DI": io.module.diCh = count; break;
                        case "DO": io.module.doCh = count; break;
                        case "CF": io.module.cfCh = count; break;
                        case "PWM": io.module.pwmCh = count; break;
                    }
                }
            }
            return found;
        }

        public static void TLog(string ID, string text)
        {
            Console.Error.WriteLine(string.Format("{0}: {1}", ID, text));
        }
    }
}
