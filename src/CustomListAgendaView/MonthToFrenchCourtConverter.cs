namespace CustomListAgendaView
{
    /// <summary>
    /// French month names, written without a capital, e.g. 6 gives "juin".
    /// </summary>
    public static class MonthToFrenchCourtConverter
    {
        private static readonly string[] Mois = { "janvier", "février", "mars", "avril", "mai", "juin", "juillet", "août", "septembre", "octobre", "novembre", "décembre" };

        /// <summary>
        /// Month 1 to 12; any other number throws.
        /// </summary>
        public static string GetLongFrenchMonth(int month)
        {
            return Mois[month - 1];
        }
    }
}
