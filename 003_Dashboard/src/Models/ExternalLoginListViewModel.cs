/*
 * Holds an action name and a return URL for an external-login list.
 */
using System;
using System.Web;

namespace Dashboard.Models
{
    public class ExternalLoginListViewModel
    {
        public string Action { get; set; }
        public string ReturnUrl { get; set; }
    }
}
