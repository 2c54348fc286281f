/*
 * Pulls the value that follows a key out of free text. NormalizeText replaces three substrings
 * with one replacement and trims the result; ExtractField then finds the key ignoring case and
 * copies the following characters up to a stop character, skipping three others.
 */
using System;

internal static class TextParser
{
   public static string NormalizeText(string text)
   {
      return text.Replace(StringResolver.ResolveString(-815908870), StringResolver.ResolveString(-815908878)).Replace(StringResolver.ResolveString(-815908886), StringResolver.ResolveString(-815908878)).Replace(StringResolver.ResolveString(-815908894), StringResolver.ResolveString(-815908878)).Trim();
   }

   public static string ExtractField(string text, string key, string terminator)
   {
      int start = 0;
      string result = string.Empty;

      // Normalisation runs before the try, so a null text throws to the caller instead of yielding
      // an empty result.
      text = NormalizeText(text);
      try
      {
         // Only the first match of the key is used; when the key is absent the empty result is
         // returned.
         int index = text.IndexOf(key, StringComparison.OrdinalIgnoreCase);
         if (index != -1)
         {
            start = index;
            start += key.Length;
            string rest = text.Substring(start).Trim();
            int i;
            for (i = 0; i < rest.Length; i++)
            {
               if (rest[i].ToString() == StringResolver.ResolveString(-815908902))
                  break;
               if (!string.IsNullOrEmpty(terminator))
               {
                  // The terminator is compared with one character at a time, so only a
                  // one-character terminator can end the value.
                  if (rest[i].ToString().Equals(terminator, StringComparison.OrdinalIgnoreCase))
                     break;
               }
               if (rest[i].ToString() == StringResolver.ResolveString(-815908910))
                  continue;
               if (rest[i].ToString() == StringResolver.ResolveString(-815908918))
                  continue;
               if (rest[i].ToString() == StringResolver.ResolveString(-815908926))
                  continue;
               result += rest[i].ToString();
            }
         }
      }
      catch { }
      return result;
   }

   public static string ExtractFirstField(string text, string key)
   {
      // An empty terminator turns that check off, leaving the stop character or the end of text to
      // end the value.
      return ExtractField(text, key, string.Empty);
   }
}
