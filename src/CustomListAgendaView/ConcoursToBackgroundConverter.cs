namespace CustomListAgendaView
{
    /// <summary>
    /// The background of a competition's subject takes the competition's own colour.
    /// </summary>
    public class ConcoursToBackgroundConverter : ConcoursToLigneColorConverter
    {
    }
}
