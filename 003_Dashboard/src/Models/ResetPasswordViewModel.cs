/*
 * Form model for setting a new password. The user name and password are required, and the
 * confirmation must equal the password.
 */
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Models
{
    public class ResetPasswordViewModel
    {
        [Required]
        [Display(Name = "Имя пользователя")]
        public string UserName { get; set; }

        /// <summary>
        /// The length must be 6 to 100 characters. In the message, {0} is the field's display name
        /// and {2} is the minimum length.
        /// </summary>
        [Required]
        [StringLength(100, ErrorMessage = "Значение {0} должно содержать не менее {2} символов.", MinimumLength = 6)]
        [DataType(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password { get; set; }

        [DataType(DataType.Password)]
        [Display(Name = "Подтверждение пароля")]
        [Compare("Password", ErrorMessage = "Пароль и его подтверждение не совпадают.")]
        public string ConfirmPassword { get; set; }

        public string Code { get; set; }
    }
}
