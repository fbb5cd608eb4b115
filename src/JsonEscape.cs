/*
 * Two string helpers for hand-built JSON. escape rewrites a string into JSON escape form, and
 * removeSpecialChars drops quote and backslash characters and turns control whitespace into
 * spaces. Both return an empty string for null or empty input and scan the input once, one UTF-16
 * unit at a time.
 */
using System.Text;

public static class JsonEscape {
    public static string escape(string s)
    {
        if (s == null || s.Length == 0)
        {
            return string.Empty;
        }

        char c = '\0';
        int i;
        int len = s.Length;
        // The four extra slots leave room for a few escapes; the builder grows if more are needed.
        StringBuilder sb = new StringBuilder(len + 4);
        string t;

        for (i = 0; i < len; i += 1)
        {
            c = s[i];

            switch (c)
            {
                case '\\': case '"':
                    sb.Append('\\');
                    sb.Append(c);
                    break;
                // A slash is escaped too, which JSON allows but does not require.
                case '/':
                    sb.Append('\\');
                    sb.Append(c);
                    break;
                case '\b':
                    sb.Append("\\b");
                    break;
                case '\t':
                    sb.Append("\\t");
                    break;
                case '\n':
                    sb.Append("\\n");
                    break;
                case '\f':
                    sb.Append("\\f");
                    break;
                case '\r':
                    sb.Append("\\r");
                    break;
                default:
                    if (c > 0x7F)
                    {
                        t = "\\u" + ((int)c).ToString("x4");
                        sb.Append(t);
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

	public static string removeSpecialChars(string s)
    {
        if (s == null || s.Length == 0)
        {
            return string.Empty;
        }

        char c = '\0';
        int i;
        int len = s.Length;
        StringBuilder sb = new StringBuilder(len);

        for (i = 0; i < len; i += 1)
        {
            c = s[i];

            switch (c)
            {
                case '\\':
                // Single quotes are dropped here as well, unlike in escape, which leaves them as
                // they are.
                case '\'':
                case '\"':
                    break;
                case '\b':
                case '\t':
                case '\n':
                case '\f':
                case '\r':
                    // Each of these control characters becomes exactly one space, so the output is
                    // shorter than the input only by the dropped quotes and backslashes.
                    sb.Append(' ');
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }
}
