/*
 * Turns pin configuration text files into lists of GPIO pin names for three ports, keyed by the
 * name captured from each file's name. CreateDefinitions scans a folder and builds one
 * BoardDefinition per matching file. Each constructor parses its file once into three lists, and
 * PinCount and PinName then answer from those lists, with port 0, 1 and 2 standing for A, B and C.
 * A pin's index is its position among that port's accepted lines, in file order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace Galmeria.Cosmos
{
    class BoardDefinition
    {
        /// <summary>
        /// The count stays at three whatever the file holds, so a file with no PC lines still
        /// reports three ports, and PinCount(2) gives 0.
        /// </summary>
        public int PortCount
        {
            get
            {
                return 3; // SAGA only has 3 GPIO ports
            }
        }
        
        public BoardDefinition(string PathToConfig)
        {
            m_PinNamesPortA = new List<string>();
            m_PinNamesPortB = new List<string>();
            m_PinNamesPortC = new List<string>();

            char[] Separator = new char[] { ' ' };

            using (StreamReader sr = new StreamReader(PathToConfig))
            {
                while (sr.Peek() >= 0)
                {
                    string Line = sr.ReadLine();

                    // Empty entries are dropped, so runs of spaces collapse: 'PA3    LED_RED   x'
                    // yields three tokens and the descriptor 'PA3 LED_RED'. Tabs are not
                    // separators.
                    string[] SplitLine = Line.Split(Separator, StringSplitOptions.RemoveEmptyEntries);

                    // Lines with fewer than two tokens, or whose second token is '...', are
                    // skipped and take no pin index.
                    if ((SplitLine.Length > 1) && (SplitLine[1] != "..."))
                    {
                        string pinDescriptor = SplitLine[0] + " " + SplitLine[1];
                        // The prefix test runs on the raw line, so a line indented with leading
                        // spaces is never assigned to a port even though its tokens were accepted.
                        if (Line.StartsWith("PA"))
                        {
                            m_PinNamesPortA.Add(pinDescriptor);
                        }
                        else if (Line.StartsWith("PB"))
                        {
                            m_PinNamesPortB.Add(pinDescriptor);
                        }
                        else if (Line.StartsWith("PC"))
                        {
                            m_PinNamesPortC.Add(pinDescriptor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accesses the pin count for a given GPIO port
        /// </summary>
        /// <param name="Port">GPIO port id.</param>
        /// <returns></returns>
        public int PinCount(int Port)
        {
            if (Port == 0)
            {
                return m_PinNamesPortA.Count;
            }
            if (Port == 1)
            {
                return m_PinNamesPortB.Count;
            }
            if (Port == 2)
            {
                return m_PinNamesPortC.Count;
            }
            return 0;
        }

        /// <summary>
        /// Accesses the name of a pin of a given GPIO port
        /// </summary>
        /// <param name="Port">GPIO port id.</param>
        /// <param name="Pin">GPIO pin id.</param>
        /// <returns>The human readable name.</returns>
        public string PinName(int Port, int Pin)
        {
            // Pin is used directly as a list index, so a value outside 0..PinCount(Port)-1 throws
            // ArgumentOutOfRangeException. An unknown Port returns an empty string instead.
            if (Port == 0)
            {
                return m_PinNamesPortA[Pin];
            }
            if (Port == 1)
            {
                return m_PinNamesPortB[Pin];
            }
            if (Port == 2)
            {
                return m_PinNamesPortC[Pin];
            }
            return "";
        }

        /// <summary>
        /// Creates a set of board definitions based on pin configuration files
        /// </summary>
        /// <param name="PathToDefinitions">Path to the folder holding the definition files.</param>
        /// <returns></returns>
        public static Dictionary<string, BoardDefinition> CreateDefinitions(string PathToDefinitions)
        {
            // Directory.GetFiles lists only the folder's top level, and the pattern is matched
            // against the full path, not only the file name.
            IEnumerable<string> paths = Directory.GetFiles(PathToDefinitions)
                .Where((Elem) => Regex.Match(Elem, "(NEWT-Rev[0-9][0-9])_pin_config").Success);

            Dictionary<string, BoardDefinition> boards = new Dictionary<string, BoardDefinition>();

            string Pattern = "(NEWT-Rev[0-9][0-9])_pin_config";
            foreach (string path in paths)
            {
                // The key is the captured text, such as 'NEWT-Rev03'. Two files yielding the same
                // capture make Dictionary.Add throw ArgumentException.
                boards.Add(Regex.Match(path, Pattern).Groups[1].Value, new BoardDefinition(path));
            }

            return boards;
        }
        private List<string> m_PinNamesPortA;
        private List<string> m_PinNamesPortB;
        private List<string> m_PinNamesPortC;
    }
}
