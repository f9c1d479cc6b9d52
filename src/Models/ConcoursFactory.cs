/*
 * Turns the concours entries for one department and country into Concours objects, merging each
 * entry's date text and separate time text into one DateTime. Each call fetches again; nothing is
 * cached.
 */
using PetanqueCalendriers.Models.SheetsApi;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Models
{
    public class ConcoursFactory
    {
        public static async Task<List<Concours>> GetConcoursForDepartment(string sport, string departement, string pays)
        {
            List<Concours> concoursList = new List<Concours>();
            if (sport == "Petanque")
            {
                List<ConcoursObject> concours = await ApiConcours.Get(pays, departement);

                foreach(ConcoursObject concourObj in concours)
                {
                    try
                    {
                        // Entries without a time are skipped, as are entries whose date or time
                        // fails to parse, through the empty catch.
                        if (concourObj.heure != null)
                        {
                            DateTime date = DateTime.ParseExact(concourObj.date, "ddd MMM dd HH:mm:ss 'GMT'K yyyy", CultureInfo.InvariantCulture);
                            // The time text is rewritten to carry the concours year and a +01:00
                            // offset. Its first four characters are dropped so the text starts at
                            // the month, as the format expects. Only its hour and minute are used
                            // below.
                            DateTime time = DateTime.ParseExact(concourObj.heure.Replace(" GMT+00:09 1899", " GMT+01:00 " + date.Year.ToString()).Substring(4), "MMM dd HH:mm:ss 'GMT'K yyyy", CultureInfo.InvariantCulture);
                            date = date.AddHours(time.Hour);
                            date = date.AddMinutes(time.Minute);
                            Concours nouveauConcours = new Concours(departement, date, null, concourObj.club, concourObj.categorie, concourObj.type, concourObj.adresse, concourObj.dtails, concourObj.contacts, concourObj.annul);
                            concoursList.Add(nouveauConcours);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return concoursList;
        }
    }
}
