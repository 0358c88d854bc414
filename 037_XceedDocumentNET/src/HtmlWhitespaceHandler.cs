using Xceed.Document.NET;

namespace Xceed.Document.NET {
    using Xceed.Utils.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class is used to handle the whitespaces in HTML tokens. 
    /// It is used to clean the tokens and remove unwanted spaces between tags.
    /// </summary>
    internal static class HtmlWhitespaceHandler
    {
        /// <summary>
        /// This method is used to clean the HTML tokens. 
        /// It removes unwanted spaces between tags and normalizes the spaces in the text.
        /// </summary>
        /// <param name="tokens"></param>
        /// <returns>A cleaned list of string.</returns>
        internal static List<string> CleanHtmlTokens(List<string> tokens)
        {
            // Null and empty input both yield a new empty list, never null.
            if (tokens == null || tokens.Count == 0)
            {
                return new List<string>();
            }

            var result = new List<string>();

            // Only the value true is tested. It becomes true after every text token and null after
            // every tag, so false and null act alike, and only the first tag after a text can see
            // true.
            bool? previousTextEndsWithWhitespace = false;
            // Index into result, not tokens: the entry holding the last emitted text, which may
            // later get a trailing space appended.
            int lastTextTokenIndex = -1;
            // Index into tokens of that same text, used to look ahead past it.
            int lastNonWhitespaceTokenIndex = -1;
            // Kept raw and untrimmed so whitespace that Trim removed can still be detected.
            string lastNonWhitespaceToken = string.Empty;

            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                // The trimmed form decides the token kind and is what gets emitted; the raw token
                // is used only for its leading and trailing whitespace.
                var trimmedToken = token.Trim();

                // Whitespace-only tokens are never copied; at most a single " " is emitted in
                // their place.
                if (string.IsNullOrWhiteSpace(trimmedToken))
                {
                    // Handle whitespace tokens
                    // Check for whitespace between tags and convert it to a single space if necessary
                    // Example: <b>Bold</b> TextTest => <b>Bold</b> TextTest 
                    // Example: <b>Bold</b>     TextTest => <b>Bold</b> TextTest
                    if (IsValidWhitespace(tokens, i))
                    {
                        // Walks result backwards past inline tags to the nearest text. Reaching a
                        // whitespace entry or a block tag first means no space is needed.
                        int k = result.Count - 1;
                        var lastElementToken = "";
                        var hasText = false;

                        for (; k >= 0; k--)
                        {
                            lastElementToken = result[k];
                            if (string.IsNullOrWhiteSpace(lastElementToken))
                            {
                                break;
                            }
                            else if (HTMLHelperFunctions.IsTag(lastElementToken))
                            {
                                string elementTagName = HTMLHelperFunctions.GetTagName(lastElementToken);

                                if (HTMLHelperFunctions.IsBlockElement(elementTagName))
                                {
                                    break; // Stop if we find a block tag Because block tags are handled separately
                                }
                                else
                                {
                                    continue; // Skip inline tag
                                }
                            }
                            else
                            {
                                hasText = true;
                                break;
                            }
                        }

                        // && binds tighter than ||, so whitespace right after a raw token starting
                        // with "<td" or "<th" always adds a space. Otherwise a space is added only
                        // when the nearest text lacks trailing whitespace, which avoids doubled
                        // spaces.
                        if (hasText &&
                            !string.IsNullOrEmpty(lastElementToken) &&
                            !IsLastCharWhitespace(lastElementToken) ||
                            (i > 0 // Handle table cell whitespace
                                && (tokens[i - 1].StartsWith("<td")
                                    || tokens[i - 1].StartsWith("<th"))))
                        {
                            result.Add(" ");
                        }
                    }
                }
                else if (HTMLHelperFunctions.IsTag(trimmedToken))
                {
                    // Handle HTML tags
                    // When previousTextEndsWithWhitespace is true, then this needs to be checked at the lastTextTokenIndex

                    var elementTagName = HTMLHelperFunctions.GetTagName(trimmedToken);

                    // Restores whitespace that trimming cut from the end of the previous text when
                    // an inline tag follows. This is skipped when no more text comes before a
                    // block tag or the end. Example: "<p>", "Hello ", "<b>", "World" keeps "Hello
                    // " so the two words do not fuse.
                    if (previousTextEndsWithWhitespace == true &&
                        !string.IsNullOrEmpty(elementTagName) &&
                        HTMLHelperFunctions.IsInlineElement(elementTagName) &&
                        lastTextTokenIndex >= 0 && lastTextTokenIndex < result.Count &&
                        lastNonWhitespaceTokenIndex >= 0 && lastNonWhitespaceTokenIndex < tokens.Count &&
                        !IsLastTextToken(tokens, lastNonWhitespaceTokenIndex) &&
                        IsLastCharWhitespace(lastNonWhitespaceToken))
                    {
                        // The space goes onto the stored text, not in front of the tag.
                        result[lastTextTokenIndex] += " ";
                    }

                    // The flag is cleared right after this, so a second tag in a row adds no
                    // further space.
                    result.Add(trimmedToken);

                    // Reset
                    previousTextEndsWithWhitespace = null;
                }
                else if (!trimmedToken.StartsWith("<") ||
                         !trimmedToken.EndsWith(">") ||
                         trimmedToken.Any(char.IsWhiteSpace))
                {
                    // Handle text tokens
                    var normalizedText = NormalizeWhitespace(trimmedToken);

                    // Text following text with no tag between. A space is added at most once: none
                    // if the stored text already ends with one, else one taken from the previous
                    // raw token's end, else one taken from this token's start.
                    if (previousTextEndsWithWhitespace == true) // Text token before
                    {
                        // Logic after initial trimming
                        if (lastTextTokenIndex >= 0 && lastTextTokenIndex < result.Count)
                        {
                            if (IsLastCharWhitespace(result[lastTextTokenIndex]))
                            {
                                result.Add(normalizedText);
                            }
                            else if (IsLastCharWhitespace(lastNonWhitespaceToken))
                            {
                                result[lastTextTokenIndex] += " ";
                                result.Add(normalizedText);
                            }
                            else if (IsFirstCharWhitespace(token))
                            {
                                result.Add(" " + normalizedText);
                            }
                            else
                            {
                                result.Add(normalizedText);
                            }
                        }
                    }
                    else // No text before
                    {
                        // No text token before
                        int k = result.Count - 1;
                        if (k < 0)
                        {
                            result.Add(normalizedText);
                        }
                        var lastElementToken = "";

                        // The same backward walk as for whitespace, but here the current text is
                        // emitted wherever the walk stops.
                        for (; k >= 0; k--)
                        {
                            lastElementToken = result[k];
                            if (string.IsNullOrWhiteSpace(lastElementToken))
                            {
                                result.Add(normalizedText);
                                break;
                            }
                            else if (HTMLHelperFunctions.IsTag(lastElementToken))
                            {
                                string elementTagName = HTMLHelperFunctions.GetTagName(lastElementToken);

                                // k == 0 stops at the first entry even when it is an inline tag,
                                // so text after leading inline tags is still added.
                                if (HTMLHelperFunctions.IsBlockElement(elementTagName) || k == 0) // Stop if we find a block tag Because block tags are handled separately
                                {
                                    result.Add(normalizedText);
                                    break;
                                }
                                else
                                {
                                    continue; // Always continue to find the current block element 
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(lastElementToken))
                                {
                                    break;
                                }
                                else if (!IsLastCharWhitespace(lastElementToken) && IsFirstCharWhitespace(token))
                                {
                                    result.Add(" " + normalizedText);
                                    break;
                                }
                                else
                                {
                                    result.Add(normalizedText);
                                    break;
                                }
                            }
                        }
                    }

                    // Update state
                    previousTextEndsWithWhitespace = true;
                    lastTextTokenIndex = result.Count - 1;
                    lastNonWhitespaceTokenIndex = i; // For the last text element
                    // The raw token is stored so its trailing whitespace can be checked when the
                    // next tag or text arrives.
                    lastNonWhitespaceToken = token; // For the last text element
                }
            }
            return result;
        }

        /// <summary>
        /// This method is used to normalize the whitespace in a string.
        /// It removes unwanted spaces, line breaks, and tabs.
        /// </summary>
        /// <param name="input">The text as a string to normalize.</param>
        /// <returns>The normalized text as a string.</returns>
        static string NormalizeWhitespace(string input)
        {
            // Only space, tab, CR and LF count as separators, and runs of them collapse to one
            // space, e.g. "a \t\r\n b" gives "a b". Other whitespace characters stay in the text.
            return String.Join(" ", input.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// This method checks if the first character of a string is a whitespace.
        /// </summary>
        /// <param name="input">The string to check.</param>
        /// <returns>True if the first character of the string is a whitespace, otherwise false.</returns>
        static bool IsFirstCharWhitespace(string input)
        {
            return !string.IsNullOrEmpty(input) && char.IsWhiteSpace(input[0]);
        }

        /// <summary>
        /// This method checks if the last character of a string is a whitespace.
        /// </summary>
        /// <param name="input">The string to check.</param>
        /// <returns>True if the last character of the string is a whitespace, otherwise false.</returns>
        static bool IsLastCharWhitespace(string input)
        {
            return !string.IsNullOrEmpty(input) && char.IsWhiteSpace(input[input.Length - 1]);
        }

        /// <summary>
        /// This method checks if the given text token is the last text token in the list, by checking the rest of the token list for text tokens.
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="startIndex"></param>
        /// <returns>true if this is the last text token in the list, otherwise false.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        static bool IsLastTextToken(List<string> tokens, int startIndex)
        {
            // Callers must pass an index inside tokens; the call in CleanHtmlTokens checks the
            // range first.
            if (startIndex < 0 || startIndex >= tokens.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex), "Start index is out of range.");
            }

            // Looks only after startIndex; whitespace-only tokens trim to empty and are skipped.
            for (int i = startIndex + 1; i < tokens.Count; i++)
            {
                string token = tokens[i].Trim();

                if (string.IsNullOrEmpty(token))
                {
                    continue; // Skip empty tokens
                }

                string tagName = HTMLHelperFunctions.GetTagName(token);
                // A block tag before any text ends the current run of text, and so does the end of
                // the list.
                if (!string.IsNullOrEmpty(tagName) && HTMLHelperFunctions.IsBlockElement(tagName))
                {
                    return true;
                }
                else if (!HTMLHelperFunctions.IsTag(token))
                {
                    // Any non-tag token counts as text, so more text follows.
                    return false;
                }
            }

            return true; // No more text tokens found
        }

        /// <summary>
        /// This method checks if the whitespace at the given index in the tokens is valid, that means:
        /// 1. The whitespace is between two inline tags.
        /// 2. The whitespace is between th and /th or td and td
        /// </summary>
        /// <param name="tokens">The list of tokens to check.</param>
        /// <param name="index">The index of the whitespace token.</param>
        /// <returns>true if the whitespace is between inline tags or between th and /th, otherwise false.</returns>
        static bool IsValidWhitespace(List<string> tokens, int index)
        {
            // At either end of the list the missing neighbour is null, which IsInlineContext
            // rejects, so leading or trailing whitespace is never valid.
            string tokenBefore = index > 0 ? tokens[index - 1].Trim() : null;
            string tokenAfter = index < tokens.Count - 1 ? tokens[index + 1].Trim() : null;

            // Allow if it's between th and /th or td and /td
            if (tokenBefore != null && tokenAfter != null &&
                ( (tokenBefore.StartsWith("<th") && tokenAfter.StartsWith("</th"))
                    || (tokenBefore.StartsWith("<td") && tokenAfter.StartsWith("</td"))))
            {
                // Only whitespace directly between an opening and a closing cell tag qualifies
                // here, e.g. "<td>", " ", "</td>".
                return true;
            }

            // Check if both surrounding tokens are valid inline contexts
            return IsInlineContext(tokenBefore) && IsInlineContext(tokenAfter);
        }

        /// <summary>
        /// /// Determines if the given token is a valid inline context.
        /// Valid means, the token is either an inline element or a text content (if text = null).
        /// </summary>
        /// <param name="token"></param>
        /// <returns>true if the token is an inline element or text content, otherwise false.</returns>
        static bool IsInlineContext(string token)
        {
            // Text counts as inline context, so whitespace between two texts, or between text and
            // an inline tag, is kept. Null or empty is rejected.
            return !string.IsNullOrEmpty(token) &&
                (HTMLHelperFunctions.IsInlineElement(HTMLHelperFunctions.GetTagName(token)) || !HTMLHelperFunctions.IsTag(token));
        }
    }
}
