/*
 * Selectable invoice period with a flag for whether an invoice exists.
 */
using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    public class SelfEmployedInvoicePeriod : BaseSelectionModel
    {
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
        public int PayCalendarId { get; set; }
        public bool HasInvoice { get; set; }
        /// <summary>
        /// Start and end go through the month-day format constant, but only the end date goes
        /// through the year format. A period spanning two years therefore shows the end's year
        /// alone.
        /// </summary>
        public override string SelectionListDisplayText => string.Format(Constants.SelfEmployed.INVOICE_PERIOD_FORMAT, PeriodStart.ToString(Constants.DEFAULT_MONTH_DAY_FORMAT), PeriodEnd.ToString(Constants.DEFAULT_MONTH_DAY_FORMAT), PeriodEnd.ToString(Constants.DEFAULT_YEAR_FORMAT));
    }
}
