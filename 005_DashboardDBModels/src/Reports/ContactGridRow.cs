namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Контакт для грида debtReport
    /// </summary>
    public class ContactGridRow
    {
        /// <summary>
        /// номер строки
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// id контакта
        /// </summary>
        public int contact_id { get; set; }

        /// <summary>
        /// название
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// день задержки
        /// </summary>
        public int dayLimit { get; set; }

        /// <summary>
        /// лимит суммы
        /// </summary>
        public decimal LimitSum { get; set; }

        /// <summary>
        /// долг в срок
        /// </summary>
        public decimal InTime             { get; set; }

        /// <summary>
        /// долг до 8 дней
        /// </summary>
        public decimal Less8Days           { get; set; }

        /// <summary>
        /// долг 8-14 дней
        /// </summary>
        public decimal for8to14Days       { get; set; }

        /// <summary>
        /// долг 15-21 дней
        /// </summary>
        public decimal for15to21Days      { get; set; }

        /// <summary>
        /// долг 22-28 дней
        /// </summary>
        public decimal for22to28Days      { get; set; }

        /// <summary>
        /// долг более 100 дней
        /// </summary>
        public decimal grather100Days     { get; set; }

        /// <summary>
        /// прочий долг
        /// </summary>
        public decimal other              { get; set; }

        /// <summary>
        /// долг итого
        /// </summary>
        public decimal debtSum           { get; set; }

        /// <summary>
        /// сумма всего
        /// </summary>
        public decimal AllSum            { get; set; }

        /// <summary>
        /// Супервайзер
        /// </summary>        
        public string supervizer { get; set; }

        /// <summary>
        /// Тп
        /// </summary>        
        public string tp { get; set; }
        

    }
}
