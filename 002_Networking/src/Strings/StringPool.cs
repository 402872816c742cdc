/*
 * Provides fixed strings, one per static method, and each method returns exactly its own name; for
 * example, GetString34 returns "GetString34". The numbering runs from GetString0 to GetString56
 * and then goes on with GetString79 and GetString85. The tests compare replies against these
 * return values, so changing a returned string changes what the tests expect.
 */
namespace Strings
{
    /// <summary>
    /// The program's hidden strings: each member returns its own name and nothing else.
    /// </summary>
    public static class StringPool
    {
        /// <summary>
        /// Takes no input, so every call returns the same string.
        /// </summary>
        public static string GetString0() { return "GetString0"; }
        public static string GetString1() { return "GetString1"; }
        public static string GetString2() { return "GetString2"; }
        public static string GetString3() { return "GetString3"; }
        /// <summary>
        /// RequestTests puts this value between the picked folder path and "manual.txt". For a
        /// picked folder /home/u/picked-ab, the downloaded file is expected at
        /// /home/u/picked-abGetString4manual.txt, beside that folder rather than inside it.
        /// </summary>
        public static string GetString4() { return "GetString4"; }
        public static string GetString5() { return "GetString5"; }
        public static string GetString6() { return "GetString6"; }
        public static string GetString7() { return "GetString7"; }
        public static string GetString8() { return "GetString8"; }
        public static string GetString9() { return "GetString9"; }
        public static string GetString10() { return "GetString10"; }
        public static string GetString11() { return "GetString11"; }
        public static string GetString12() { return "GetString12"; }
        public static string GetString13() { return "GetString13"; }
        public static string GetString14() { return "GetString14"; }
        public static string GetString15() { return "GetString15"; }
        public static string GetString16() { return "GetString16"; }
        public static string GetString17() { return "GetString17"; }
        public static string GetString18() { return "GetString18"; }
        public static string GetString19() { return "GetString19"; }
        public static string GetString20() { return "GetString20"; }
        public static string GetString21() { return "GetString21"; }
        public static string GetString22() { return "GetString22"; }
        public static string GetString23() { return "GetString23"; }
        public static string GetString24() { return "GetString24"; }
        public static string GetString25() { return "GetString25"; }
        public static string GetString26() { return "GetString26"; }
        public static string GetString27() { return "GetString27"; }
        public static string GetString28() { return "GetString28"; }
        public static string GetString29() { return "GetString29"; }
        /// <summary>
        /// The tests use the literal text "GetString30" as the element name of a request;
        /// InputParm.parseString reads only attributes, so that name does not affect parsing.
        /// </summary>
        public static string GetString30() { return "GetString30"; }
        public static string GetString31() { return "GetString31"; }
        public static string GetString32() { return "GetString32"; }
        public static string GetString33() { return "GetString33"; }
        /// <summary>
        /// RequestTests expects this value as the ErrorCode of the replies it checks: to a device
        /// status line, to an unrelated line, to a request without a url and to a download request.
        /// </summary>
        public static string GetString34() { return "GetString34"; }
        public static string GetString35() { return "GetString35"; }
        public static string GetString36() { return "GetString36"; }
        public static string GetString37() { return "GetString37"; }
        public static string GetString38() { return "GetString38"; }
        /// <summary>
        /// RequestTests expects this value as the Responsexml of a SEND_HTTP_REQUEST when nothing
        /// listens at the url, or when the server closes the connection without answering.
        /// </summary>
        public static string GetString39() { return "GetString39"; }
        public static string GetString40() { return "GetString40"; }
        public static string GetString41() { return "GetString41"; }
        public static string GetString42() { return "GetString42"; }
        public static string GetString43() { return "GetString43"; }
        public static string GetString44() { return "GetString44"; }
        public static string GetString45() { return "GetString45"; }
        public static string GetString46() { return "GetString46"; }
        public static string GetString47() { return "GetString47"; }
        public static string GetString48() { return "GetString48"; }
        public static string GetString49() { return "GetString49"; }
        public static string GetString50() { return "GetString50"; }
        public static string GetString51() { return "GetString51"; }
        public static string GetString52() { return "GetString52"; }
        public static string GetString53() { return "GetString53"; }
        public static string GetString54() { return "GetString54"; }
        public static string GetString55() { return "GetString55"; }
        public static string GetString56() { return "GetString56"; }
        public static string GetString79() { return "GetString79"; }
        public static string GetString85() { return "GetString85"; }
    }
}
