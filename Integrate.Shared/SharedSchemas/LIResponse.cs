using Integrate.SharedSchemas.ServiceManagement;
using System.Collections.Generic;

namespace IntegrateManagerService.Models
{
    /// <summary>
    /// The Manager service's reply to GetServices.
    /// </summary>
    public class LIResponse
    {
        public List<LIServiceObject> Response { get; set; }
    }
}
