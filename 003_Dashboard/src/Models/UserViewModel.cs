/*
 * Describes an existing user for listing and editing. It has the same identity fields as the
 * create form, without the password fields, plus a Lock flag that marks the account as blocked.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Dashboard.Models
{
    public class UserViewModel
    {
        [Required]
        [Display(Name = "Имя пользователя")]
        public string UserName { get; set; }

        [Required]
        [EmailAddress]
        [Display(Name = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Key marks Id as the identifier, and AutoGenerateField lets scaffolding generate a field
        /// for it.
        /// </summary>
        [Key]
        [Display(AutoGenerateField = true)]
        public string Id { get; set; }

        [Display(Name = "Роль")]
        public string Role { get; set; }

        [Display(Name = "Заблокирован")]
        public bool Lock { get; set; }

        [Display(Name = "Второстепенная учетная запись")]
        public bool IsSubsidiary { get; set; }

        [Display(Name = "Имя пользователя основной учетной записи")]
        public string MainUserName { get; set; }

    }
}
