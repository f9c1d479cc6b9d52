/*
 * Fetches the players of one department and country and turns each entry that has a name into a
 * Joueur. Entries whose conversion throws are skipped. Every call fetches again and returns a new
 * list.
 */
using PetanqueCalendriers.Models.SheetsApi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Models
{
    public class JoueursFactory
    {
        private static List<Joueur> _joueurs;
        public static async Task<List<Joueur>> GetJoueursForDepartement(string sport, string pays, string departement)
        {
            List<Joueur> joueursList = new List<Joueur>();
            // The department codes "2A" and "2B" are replaced by "200" and "201" before the
            // request; other codes pass unchanged.
            if (departement == "2A")
                departement = "200";
            if (departement == "2B")
                departement = "201";
            // For any sport other than "Petanque", no request is made and the returned list is
            // empty.
            if (sport == "Petanque")
            {
                List<JoueurObject> joueurs = await ApiJoueurs.Get(pays, departement);
                foreach (JoueurObject joueurObj in joueurs)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(joueurObj.nom))
                        {
                            Joueur joueur = new Joueur(joueurObj.licence, joueurObj.nom, joueurObj.prenom, joueurObj.date, joueurObj.sexe,
                            joueurObj.comite, joueurObj.numClub, joueurObj.nomClub, joueurObj.classification, joueurObj.anneeReprise, joueurObj.position,
                            joueurObj.nationalite, joueurObj.visteMedicale, joueurObj.lienphoto, joueurObj.pointsNonCategorise, joueurObj.pointsTotaux, joueurObj.pointsTotaux, joueurObj.resultats);

                            joueursList.Add(joueur);
                        }

                    }
                    catch
                    {

                    }
                }
            }

            _joueurs = joueursList;

            return joueursList;
        }
    }
}
