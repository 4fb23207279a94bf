/*
 * Turns the current clipboard contents into a table of rows and cells for pasting into a grid.
 * ParseClipboardData prefers the CSV clipboard format and passes it to ParseCSVBlock.
 * ParseCSVBlock splits on commas and line breaks that fall outside quotes, and UnquoteString
 * strips the quoting from each field. Plain text is either split into lines and then into
 * tab-separated cells by ParseTextFormat, or returned whole as a single cell. The helpers keep no
 * state between calls.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.CustomDataGrid
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    public static class ClipboardHelper
    {
        /// <summary>
        /// Returns null when the clipboard holds neither CSV nor text, or when textToCells is set
        /// and the text has no non-empty lines.
        /// </summary>
        public static IList<IList<string>> ParseClipboardData(bool textToCells = false)
        {
            IList <IList<string>> results = null;

            object clipboardData;
            bool? isCSV = null;
            IDataObject data = Clipboard.GetDataObject();
            // CSV is checked first, so data offered in both formats is parsed as CSV.
            if ((clipboardData = data.GetData(DataFormats.CommaSeparatedValue)) != null)
            {
                isCSV = true;
            }
            else if ((clipboardData = data.GetData(DataFormats.Text)) != null)
            {
                isCSV = false;
            }
          
            if (isCSV != null)
            {
                string rawData = (clipboardData as string);
                // The clipboard may return a MemoryStream instead of a string, and in that case
                // its contents are read out as text.
                if (rawData == null && clipboardData is MemoryStream)
                {
                    rawData = new StreamReader(clipboardData as MemoryStream).ReadToEnd();
                }
                if ((bool) isCSV)
                {
                    results = ParseCSVBlock(rawData);
                }
                else
                {
                    if (textToCells)
                    {
                        // Empty lines are dropped, so "a\tb\r\n\r\nc" yields two rows: [a, b] and
                        // [c].
                        string[] lines = rawData.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

                        if (lines.Length > 0)
                        {
                          results = lines.Select(ParseTextFormat).ToList();
                        }
                    }
                    else
                    {
                        // Without textToCells the whole text, line breaks included, becomes one
                        // cell in one row.
                        List<string> resultList = new List<string>();
                        resultList.Add(rawData);
                        results = new List<IList<string>>();
                        results.Add(resultList);
                    }
                }
            }
            return results;
        }
          
        /// <summary>
        /// Scans only for the four delimiter characters with IndexOfAny and slices fields between
        /// them. quoteCount counts every quote seen, and an even count means the scan is outside a
        /// quoted field. An escaped pair "" adds two, so it keeps the parity. For a,"b,c"\r\nd the
        /// comma inside quotes is skipped, which gives the rows [a, b,c] and [d].
        /// </summary>
        static IList<IList<string>> ParseCSVBlock(string rawDataString)
        {
            IList<IList<string>> resultTable = new List<IList<string>>();
            IList<string> dataRow = new List<string>();
            int quoteCount = 0;
            int lastSeparatorIndex = 0;
            char[] delimiters = new char[] { ',', '\r', '\n', '"' };
            int matchIndex = 0;

            bool inRow = false;
            bool newLineFound = false;
            while ( (matchIndex = rawDataString.IndexOfAny(delimiters, matchIndex) ) >= 0 )
            {
                char matchChar = rawDataString[matchIndex];

                switch(matchChar)
                {
                    case ',':
                        if (quoteCount % 2 == 0)
                        {
                            dataRow.Add(UnquoteString(rawDataString.Substring(lastSeparatorIndex, matchIndex - lastSeparatorIndex)));
                            lastSeparatorIndex = matchIndex + 1;
                        } 
                        matchIndex++;
                        break;
                    case '\r':
                      // newLineFound makes a run of '\r' before '\n' close the field only once.
                      if (quoteCount % 2 == 0 && !newLineFound)
                        {
                            dataRow.Add(UnquoteString(rawDataString.Substring(lastSeparatorIndex, matchIndex - lastSeparatorIndex)));
                            lastSeparatorIndex = matchIndex + 1;
                            newLineFound = true;
                        }
                        matchIndex++;
                        break;
                    case '\n':
                        if (quoteCount % 2 == 0)
                        {
                            // '\n' moves the row into the table. The field before it is added
                            // here unless a preceding '\r' already added it.
                            if (!newLineFound)
                            {
                                dataRow.Add(UnquoteString(rawDataString.Substring(lastSeparatorIndex, matchIndex - lastSeparatorIndex)));
                            }
                            resultTable.Add(dataRow);
                            dataRow = new List<string>();
                            lastSeparatorIndex = matchIndex + 1;
                            newLineFound = false;
                        }
                        matchIndex++;
                        break;
                    case '"':
                        quoteCount++;
                        matchIndex++;
                        break;
                }
            }

            // Text after the last delimiter forms the final field. Input that ends in a line break
            // leaves nothing here and an empty row, which is not added.
            if (lastSeparatorIndex < rawDataString.Length)
            {
                dataRow.Add(UnquoteString(rawDataString.Substring(lastSeparatorIndex)));
            }
            if (dataRow.Count > 0)
            {
                resultTable.Add(dataRow);
            }
            return resultTable;
        }

        /// <summary>
        /// Strips one pair of enclosing quotes and turns doubled quotes into single ones, so "say
        /// ""hi""" becomes say "hi". Inputs shorter than two characters are returned unchanged.
        /// </summary>
        static string UnquoteString(string input)
        {
            if (input.Length < 2)
            {
                return input;
            }

            if (input[0] == '"' && input[input.Length-1] == '"')
            {
                input = input.Substring(1, input.Length-2);
            }

            return input.Replace("\"\"", "\"");
        }

        static IList<string> ParseTextFormat(string value)
        {
            // StringSplitOptions.None keeps empty cells, so a\t\tb gives three cells with an empty
            // middle one.
            return value.Split(new string[]{ "\t" }, System.StringSplitOptions.None);
        }
    }
}
