/*
 * Form model for a forgotten-password request; the email is required and must be address-shaped.
 */
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Models
{
    public class ForgotPasswordViewModel
    {
        [Required]
        [EmailAddress]
        [Display(Name = "Email")]
        public string Email { get; set; }
    }
}
