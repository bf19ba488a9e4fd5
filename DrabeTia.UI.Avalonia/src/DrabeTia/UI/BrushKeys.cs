/*
 * Gathers the string keys under which theme brushes are stored in resource dictionaries, so code
 * can ask SourceBrush or a ThemeColorScheme for a brush by name instead of repeating literals.
 * Each key is a get-only static property fixed when the type is initialised. The dictionary lookup
 * matches the value, not the property name, so changing a value points every caller at a different
 * resource.
 */
namespace DrabeTia.UI
{   
    /// <summary>
    /// It is sealed and has only a private constructor, so it is never instantiated and serves
    /// purely as a holder of static keys.
    /// </summary>
    public sealed class BrushKeys
    {
        private BrushKeys()
        {
        }
        /// <summary>
        /// This is the only key here without the Brush. prefix; its string must still match a
        /// dictionary key exactly for the SourceBrush indexer to find it.
        /// </summary>
        public static string FullInterval1 { get; } = "FullScreen.Interval1";
        /// <summary>
        /// Holds the same string as Yellow6, so both properties resolve to one resource and
        /// changing the Brush.Yellow6 entry recolours both.
        /// </summary>
        public static string DrawLineModule { get; } = "Brush.Yellow6";
        /// <summary>
        /// SourceBrush handles a null or empty key itself by returning Brushes.Transparent; this
        /// key instead goes through the normal dictionary lookup.
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";
        /// <summary>
        /// SourceBrush and its theme-change handler pass this key to Theme.FindResourceDictionary
        /// to choose the dictionary they read, so that search over this key decides which
        /// dictionary every SourceBrush lookup uses.
        /// </summary>
        public static string F1 { get; } = "Brush.F1";
        public static string F2 { get; } = "Brush.F2";
        public static string F3 { get; } = "Brush.F3";
        public static string F4 { get; } = "Brush.F4";
        /// <summary>
        /// The T, C and L series, like F, run from 1 to 4, and each key is Brush. followed by the
        /// property name; for example, T3 maps to Brush.T3.
        /// </summary>
        public static string T1 { get; } = "Brush.T1";
        public static string T2 { get; } = "Brush.T2";
        public static string T3 { get; } = "Brush.T3";
        public static string T4 { get; } = "Brush.T4";
        public static string C1 { get; } = "Brush.C1";
        public static string C2 { get; } = "Brush.C2";
        public static string C3 { get; } = "Brush.C3";
        public static string C4 { get; } = "Brush.C4";
        public static string L1 { get; } = "Brush.L1";
        public static string L2 { get; } = "Brush.L2";
        public static string L3 { get; } = "Brush.L3";
        public static string L4 { get; } = "Brush.L4";
        /// <summary>
        /// The three Data keys for rise, unchanged and fall are separate entries from the Candle
        /// keys below, so a scheme can give them different brushes.
        /// </summary>
        public static string DataRise { get; } = "Brush.DataRise";
        public static string DataUnchanged { get; } = "Brush.DataUnchanged";
        public static string DataFall { get; } = "Brush.DataFall";
        /// <summary>
        /// Only rise and fall have candle keys; there is no candle counterpart to DataUnchanged.
        /// </summary>
        public static string CandleRise { get; } = "Brush.CandleRise";
        public static string CandleFall { get; } = "Brush.CandleFall";
        /// <summary>
        /// From DataFieldValue to SecurityName the keys again equal Brush. plus the property name,
        /// and each is a separate dictionary entry.
        /// </summary>
        public static string DataFieldValue { get; } = "Brush.DataFieldValue";
        public static string DataTrendLine { get; } = "Brush.DataTrendLine";
        public static string DataAveLine { get; } = "Brush.DataAveLine";
        public static string SelfSecurityName { get; } = "Brush.SelfSecurityName";
        public static string SecurityName { get; } = "Brush.SecurityName";
        /// <summary>
        /// Each colour family from here on has ten numbered steps, 1 to 10, and its key is Brush.
        /// followed by the family and the step; for example, Red7 maps to Brush.Red7.
        /// </summary>
        public static string Red1 { get; } = "Brush.Red1";
        public static string Red2 { get; } = "Brush.Red2";
        public static string Red3 { get; } = "Brush.Red3";
        public static string Red4 { get; } = "Brush.Red4";
        public static string Red5 { get; } = "Brush.Red5";
        public static string Red6 { get; } = "Brush.Red6";
        public static string Red7 { get; } = "Brush.Red7";
        public static string Red8 { get; } = "Brush.Red8";
        public static string Red9 { get; } = "Brush.Red9";
        public static string Red10 { get; } = "Brush.Red10";
        public static string Green1 { get; } = "Brush.Green1";
        public static string Green2 { get; } = "Brush.Green2";
        public static string Green3 { get; } = "Brush.Green3";
        public static string Green4 { get; } = "Brush.Green4";
        public static string Green5 { get; } = "Brush.Green5";
        public static string Green6 { get; } = "Brush.Green6";
        public static string Green7 { get; } = "Brush.Green7";
        public static string Green8 { get; } = "Brush.Green8";
        public static string Green9 { get; } = "Brush.Green9";
        public static string Green10 { get; } = "Brush.Green10";
        public static string Blue1 { get; } = "Brush.Blue1";
        public static string Blue2 { get; } = "Brush.Blue2";
        public static string Blue3 { get; } = "Brush.Blue3";
        public static string Blue4 { get; } = "Brush.Blue4";
        public static string Blue5 { get; } = "Brush.Blue5";
        public static string Blue6 { get; } = "Brush.Blue6";
        public static string Blue7 { get; } = "Brush.Blue7";
        public static string Blue8 { get; } = "Brush.Blue8";
        public static string Blue9 { get; } = "Brush.Blue9";
        public static string Blue10 { get; } = "Brush.Blue10";
        /// <summary>
        /// DarkBlue is its own family with its own ten keys; Blue3 and DarkBlue3 are distinct
        /// entries, not aliases.
        /// </summary>
        public static string DarkBlue1 { get; } = "Brush.DarkBlue1";
        public static string DarkBlue2 { get; } = "Brush.DarkBlue2";
        public static string DarkBlue3 { get; } = "Brush.DarkBlue3";
        public static string DarkBlue4 { get; } = "Brush.DarkBlue4";
        public static string DarkBlue5 { get; } = "Brush.DarkBlue5";
        public static string DarkBlue6 { get; } = "Brush.DarkBlue6";
        public static string DarkBlue7 { get; } = "Brush.DarkBlue7";
        public static string DarkBlue8 { get; } = "Brush.DarkBlue8";
        public static string DarkBlue9 { get; } = "Brush.DarkBlue9";
        public static string DarkBlue10 { get; } = "Brush.DarkBlue10";
        public static string Cyan1 { get; } = "Brush.Cyan1";
        public static string Cyan2 { get; } = "Brush.Cyan2";
        public static string Cyan3 { get; } = "Brush.Cyan3";
        public static string Cyan4 { get; } = "Brush.Cyan4";
        public static string Cyan5 { get; } = "Brush.Cyan5";
        public static string Cyan6 { get; } = "Brush.Cyan6";
        public static string Cyan7 { get; } = "Brush.Cyan7";
        public static string Cyan8 { get; } = "Brush.Cyan8";
        public static string Cyan9 { get; } = "Brush.Cyan9";
        public static string Cyan10 { get; } = "Brush.Cyan10";
        public static string Yellow1 { get; } = "Brush.Yellow1";
        public static string Yellow2 { get; } = "Brush.Yellow2";
        public static string Yellow3 { get; } = "Brush.Yellow3";
        public static string Yellow4 { get; } = "Brush.Yellow4";
        public static string Yellow5 { get; } = "Brush.Yellow5";
        /// <summary>
        /// This string and the one in DrawLineModule are separate literals. Editing only this one
        /// splits Yellow6 from DrawLineModule, which would keep reading Brush.Yellow6.
        /// </summary>
        public static string Yellow6 { get; } = "Brush.Yellow6";
        public static string Yellow7 { get; } = "Brush.Yellow7";
        public static string Yellow8 { get; } = "Brush.Yellow8";
        public static string Yellow9 { get; } = "Brush.Yellow9";
        public static string Yellow10 { get; } = "Brush.Yellow10";
        public static string Gold1 { get; } = "Brush.Gold1";
        public static string Gold2 { get; } = "Brush.Gold2";
        public static string Gold3 { get; } = "Brush.Gold3";
        public static string Gold4 { get; } = "Brush.Gold4";
        public static string Gold5 { get; } = "Brush.Gold5";
        public static string Gold6 { get; } = "Brush.Gold6";
        public static string Gold7 { get; } = "Brush.Gold7";
        public static string Gold8 { get; } = "Brush.Gold8";
        public static string Gold9 { get; } = "Brush.Gold9";
        public static string Gold10 { get; } = "Brush.Gold10";
        public static string Orange1 { get; } = "Brush.Orange1";
        public static string Orange2 { get; } = "Brush.Orange2";
        public static string Orange3 { get; } = "Brush.Orange3";
        public static string Orange4 { get; } = "Brush.Orange4";
        public static string Orange5 { get; } = "Brush.Orange5";
        public static string Orange6 { get; } = "Brush.Orange6";
        public static string Orange7 { get; } = "Brush.Orange7";
        public static string Orange8 { get; } = "Brush.Orange8";
        public static string Orange9 { get; } = "Brush.Orange9";
        public static string Orange10 { get; } = "Brush.Orange10";
        public static string Pink1 { get; } = "Brush.Pink1";
        public static string Pink2 { get; } = "Brush.Pink2";
        public static string Pink3 { get; } = "Brush.Pink3";
        public static string Pink4 { get; } = "Brush.Pink4";
        public static string Pink5 { get; } = "Brush.Pink5";
        public static string Pink6 { get; } = "Brush.Pink6";
        public static string Pink7 { get; } = "Brush.Pink7";
        public static string Pink8 { get; } = "Brush.Pink8";
        public static string Pink9 { get; } = "Brush.Pink9";
        public static string Pink10 { get; } = "Brush.Pink10";
        public static string Purple1 { get; } = "Brush.Purple1";
        public static string Purple2 { get; } = "Brush.Purple2";
        public static string Purple3 { get; } = "Brush.Purple3";
        public static string Purple4 { get; } = "Brush.Purple4";
        public static string Purple5 { get; } = "Brush.Purple5";
        public static string Purple6 { get; } = "Brush.Purple6";
        public static string Purple7 { get; } = "Brush.Purple7";
        public static string Purple8 { get; } = "Brush.Purple8";
        public static string Purple9 { get; } = "Brush.Purple9";
        public static string Purple10 { get; } = "Brush.Purple10";
        /// <summary>
        /// Gray closes the ten-step families. Any key added here must match a key in the selected
        /// dictionary exactly, because the SourceBrush indexer looks it up by that string.
        /// </summary>
        public static string Gray1 { get; } = "Brush.Gray1";
        public static string Gray2 { get; } = "Brush.Gray2";
        public static string Gray3 { get; } = "Brush.Gray3";
        public static string Gray4 { get; } = "Brush.Gray4";
        public static string Gray5 { get; } = "Brush.Gray5";
        public static string Gray6 { get; } = "Brush.Gray6";
        public static string Gray7 { get; } = "Brush.Gray7";
        public static string Gray8 { get; } = "Brush.Gray8";
        public static string Gray9 { get; } = "Brush.Gray9";
        public static string Gray10 { get; } = "Brush.Gray10";
    };
    
}
