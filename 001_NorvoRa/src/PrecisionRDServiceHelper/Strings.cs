/*
 * Holds parameterless static methods, each of which returns a string literal equal to its own
 * method name. They keep no state and hold no other logic, so every call gives the same text. The
 * names come in upper- and lower-case pairs such as A and a. C# keeps these apart because
 * identifiers are case-sensitive, so a caller who swaps the case of a name reaches the other
 * member and gets its text.
 */
namespace PrecisionRDServiceHelper
{
    /// <summary>
    /// The program's hidden strings: each member returns its own name and nothing else.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// A and a come first, then w, then X, x, Y, y, Z and z; every two-letter member after
        /// these starts with a.
        /// </summary>
        public static string A() { return "A"; }
        public static string a() { return "a"; }
        public static string w() { return "w"; }
        public static string X() { return "X"; }
        public static string x() { return "x"; }
        public static string Y() { return "Y"; }
        public static string y() { return "y"; }
        public static string Z() { return "Z"; }
        public static string z() { return "z"; }
        /// <summary>
        /// From here the second letter runs from A to W, capital then small, and the returned text
        /// keeps the same case; the last member, aW, has no small partner.
        /// </summary>
        public static string aA() { return "aA"; }
        public static string aa() { return "aa"; }
        public static string aB() { return "aB"; }
        public static string ab() { return "ab"; }
        public static string aC() { return "aC"; }
        public static string ac() { return "ac"; }
        public static string aD() { return "aD"; }
        public static string ad() { return "ad"; }
        public static string aE() { return "aE"; }
        public static string ae() { return "ae"; }
        public static string aF() { return "aF"; }
        public static string af() { return "af"; }
        public static string aG() { return "aG"; }
        public static string ag() { return "ag"; }
        public static string aH() { return "aH"; }
        public static string ah() { return "ah"; }
        public static string aI() { return "aI"; }
        public static string ai() { return "ai"; }
        public static string aJ() { return "aJ"; }
        public static string aj() { return "aj"; }
        public static string aK() { return "aK"; }
        public static string ak() { return "ak"; }
        public static string aL() { return "aL"; }
        public static string al() { return "al"; }
        public static string aM() { return "aM"; }
        public static string am() { return "am"; }
        public static string aN() { return "aN"; }
        public static string an() { return "an"; }
        public static string aO() { return "aO"; }
        public static string ao() { return "ao"; }
        public static string aP() { return "aP"; }
        public static string ap() { return "ap"; }
        public static string aQ() { return "aQ"; }
        public static string aq() { return "aq"; }
        public static string aR() { return "aR"; }
        public static string ar() { return "ar"; }
        public static string aS() { return "aS"; }
        /// <summary>
        /// The @ prefix lets the keyword as serve as a method name; the returned text is "as",
        /// without the @.
        /// </summary>
        public static string @as() { return "as"; }
        public static string aT() { return "aT"; }
        public static string at() { return "at"; }
        public static string aU() { return "aU"; }
        public static string au() { return "au"; }
        public static string aV() { return "aV"; }
        public static string av() { return "av"; }
        public static string aW() { return "aW"; }
    }
}
