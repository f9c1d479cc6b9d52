/*
 * Data shapes for one competition row and for the response wrapper that holds a list of rows with
 * a flag and an error list; Newtonsoft.Json fills them by property name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PetanqueCalendriers.Models.SheetApiResult
{
    public class ConcoursDatum
    {
        public string Date { get; set; }

        public List<int> Heure { get; set; }

        public string Club { get; set; }
        public string Type { get; set; }

        public string Categorie { get; set; }

        public string Adresse { get; set; }

        public string Détails { get; set; }

        public string Contacts { get; set; }

        public string Annulé { get; set; }
    }

    public class RootObjectConcours
    {
        public bool _blockspring_spec { get; set; }
        public List<object> _errors { get; set; }
        public List<ConcoursDatum> data { get; set; }
    }
}
