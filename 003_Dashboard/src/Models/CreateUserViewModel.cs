/*
 * Form model for creating a user. It validates the user name, the email, and the password and its
 * confirmation. It also records a role and whether the account is subsidiary to a main user name.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Dashboard.Models
{
	public class CreateUserViewModel
	{
        /// <summary>
        /// Key marks Id as the identifier, and AutoGenerateField lets scaffolding generate a field
        /// for it.
        /// </summary>
        [Key]
        [Display(AutoGenerateField = true)]
        public string Id { get; set; }

		[Required]
		[Display(Name = "Имя пользователя")]
		public string UserName { get; set; }

		[Required]
		[EmailAddress]
		[Display(Name = "Email")]
		public string Email { get; set; }

		[Display(Name = "Роль")]
		public string Role { get; set; }

		/// <summary>
		/// The password must be 6 to 100 characters long; in the message, {0} is the display name
		/// and {2} the minimum length.
		/// </summary>
		[Required]
		[StringLength(100, ErrorMessage = "Значение {0} должно содержать не менее {2} символов.", MinimumLength = 6)]
		[DataType(DataType.Password)]
		[Display(Name = "Пароль")]
		public string Password { get; set; }

		/// <summary>
		/// Compare only checks that this equals Password; the confirmation carries no Required
		/// attribute of its own.
		/// </summary>
		[DataType(DataType.Password)]
		[Display(Name = "Подтверждение пароля")]
		[Compare("Password", ErrorMessage = "Пароль и его подтверждение не совпадают.")]
		public string ConfirmPassword { get; set; }

		[Display(Name = "Второстепенная учетная запись")]
		public bool IsSubsidiary { get; set; }

		[Display(Name = "Имя пользователя основной учетной записи")]
		public string MainUserName { get; set; }
	}
}
