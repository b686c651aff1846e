/*
 * Sign-in form model: the user name and password are required, the password renders as a password
 * input, and RememberMe is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Models
{
    public class LoginViewModel
    {
        [Required]
        [Display(Name = "Имя пользователя")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password { get; set; }

        [Display(Name = "Запомнить меня")]
        public bool RememberMe { get; set; }
    }
}
