/*
 * Lists the menu destinations. The first eight members carry explicit values 0 to 7, and the later
 * members count on from 8 in declaration order, so inserting one shifts every value after it.
 */
namespace PetanqueCalendriers.Models
{
    public enum MenuItemType
    {
        MonCalendrier = 0,
        Nationaux = 1,
        Recherche = 2,
        Favoris = 3,
        Clubs = 4,
        BonsPlans = 5,
        Parametres = 6,
        About = 7,
        ClassementClubs,
        Joueurs,
        Reglement,
        SupprimerPubs,
        Contacts,
        TopSH,
        TopSF,
        TopVH,
        TopVF,
        TopPromo,
        TopNC,
        TopClubTotal,
        TopClubMoyen,
        Boutique,
        Calculette,
    }
}
