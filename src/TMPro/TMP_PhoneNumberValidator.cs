/*
 * Formats up to ten typed digits into the pattern (123) 456-7890 as they are entered. Validate
 * rejects non-digits, then uses the current text length to decide which punctuation to add around
 * the new digit and where to put the caret. The loop walks every index up to that length, but only
 * the case equal to the length appends. pos keeps the value set by the last case reached.
 */
using System;
using UnityEngine;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Rejected characters leave both text and pos unchanged.
            if (ch < '0' || ch > '9')
            {
                return (char)0;
            }

            int length = text.Length;
            // Runs length + 1 times, so the final pass, where i equals length, is the one that
            // appends; earlier passes only overwrite pos.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    // For empty text, the first digit gets an opening parenthesis, giving "(1"
                    // with the caret at 2.
                    case (0):
                        {
                            if (i == length)
                                text = "(" + ch;

                            pos = 2;
                            break;
                        }

                    case (1):
                        {
                            if (i == length)
                                text += ch;

                            pos = 2;
                            break;
                        }

                    case (2):
                        {
                            if (i == length)
                                text += ch;

                            pos = 3;
                            break;
                        }

                    // The third area-code digit closes the group: "(12" becomes "(123) " and the
                    // caret moves to 6.
                    case (3):
                        {
                            if (i == length)
                                text += ch + ") ";

                            pos = 6;
                            break;
                        }

                    // Lengths 1, 4, 5 and 9 fall outside the normal typing path; these cases add
                    // the missing punctuation before the digit, so "(123" plus 4 gives "(123) 4".
                    case (4):
                        {
                            if (i == length)
                                text += ") " + ch;

                            pos = 7;
                            break;
                        }

                    case (5):
                        {
                            if (i == length)
                                text += " " + ch;

                            pos = 7;
                            break;
                        }

                    case (6):
                        {
                            if (i == length)
                                text += ch;

                            pos = 7;
                            break;
                        }

                    case (7):
                        {
                            if (i == length)
                                text += ch;

                            pos = 8;
                            break;
                        }

                    // Example: "(123) 45" plus 6 gives "(123) 456-", length 10, caret 10.
                    case (8):
                        {
                            if (i == length)
                                text += ch + "-";

                            pos = 10;
                            break;
                        }

                    case (9):
                        {
                            if (i == length)
                                text += "-" + ch;

                            pos = 11;
                            break;
                        }

                    case (10):
                        {
                            if (i == length)
                                text += ch;

                            pos = 11;
                            break;
                        }

                    case (11):
                        {
                            if (i == length)
                                text += ch;

                            pos = 12;
                            break;
                        }

                    case (12):
                        {
                            if (i == length)
                                text += ch;

                            pos = 13;
                            break;
                        }

                    // The tenth digit completes the 14-character "(123) 456-7890"; for text of 14
                    // or more characters no case appends, pos ends at 14, and ch is still
                    // returned.
                    case (13):
                        {
                            if (i == length)
                                text += ch;

                            pos = 14;
                            break;
                        }
                }
            }

            return ch;
        }
    }
}
