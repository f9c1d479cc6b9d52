/*
 * Builds the club list from the entries that ApiClubs.Get returns for a country, turning each
 * entry that has a club name into a Club. The first finished call's list is kept in a static
 * field. Every later call gets that list back without fetching, whatever sport or pays it passes.
 */
using PetanqueCalendriers.Models.SheetsApi;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Models
{
    public class ClubsFactory
    {
        private static List<Club> _clubs;
        public static async Task<List<Club>> GetClubs(string sport, string pays)
        {
            // Only a null cache triggers a fetch; an empty list from an earlier call still counts
            // as cached.
            if (_clubs == null)
            {
                List<Club> clubsList = new List<Club>();
                // Any other sport leaves the list empty, and that empty list is cached too.
                if (sport == "Petanque")
                {
                    List<ClubObject> clubs = await ApiClubs.Get(pays); 
                    foreach (ClubObject clubObject in clubs)
                    {
                        // An entry whose conversion throws is dropped, and the loop goes on with
                        // the next one.
                        try
                        {
                            if(!string.IsNullOrEmpty( clubObject.club))
                            {
                                Club club = new Club(clubObject.club, clubObject.ligue, clubObject.departement, clubObject.numclub,
                                clubObject.email, clubObject.adresseclub, clubObject.adresseterrain, clubObject.president, clubObject.telpresident,
                                clubObject.ville, clubObject.codepostal, clubObject.emailpresident, clubObject.liensiteinternetoufacebook, clubObject.autresinfos, clubObject.telephone,
                                clubObject.nomcomite, clubObject.nomregion, clubObject.classementNational, clubObject.nbPoints, clubObject.classementDep, clubObject.classementReg, clubObject.nbJoueurs, clubObject.PointsParJoueur);
                                clubsList.Add(club);
                            }
                            
                        }
                        catch
                        {

                        }
                    }
                }

                _clubs = clubsList;
                return clubsList;
            }
            else
            {
                return _clubs;
            }
        }
    }
}
