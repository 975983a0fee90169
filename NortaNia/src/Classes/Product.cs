using System;

namespace NortaNia.Classes
{
    /// <summary>
    /// The plan the account server reports for a user; kept in the settings.
    /// </summary>
    public class Product
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Total { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime TodayDate { get; set; }
    }
}
