/*
 * Response shape pairing each department with a URL, wrapped with a flag and an error list, for
 * Newtonsoft.Json to fill by property name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PetanqueCalendriers.Models.SheetApiResult
{
    public class DepartementsSheetIdsDatum
    {
        public string Departement { get; set; }
        public string Url { get; set; }
    }

    public class RootObjectDepartementsSheetIds
    {
        public bool _blockspring_spec { get; set; }
        public List<object> _errors { get; set; }
        public List<DepartementsSheetIdsDatum> data { get; set; }
    }
}
