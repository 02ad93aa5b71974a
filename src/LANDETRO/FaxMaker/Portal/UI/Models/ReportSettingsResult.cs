/*
 * A report's full settings returned as a Result: identity, scope, filters, type, export format,
 * recipients and schedule, plus the inherited error state.
 */
using LANDETRO.FaxMaker.Settings;
using System;
using System.Collections.Generic;
using SchedulingFramework;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
	public class ReportSettingsResult : Result
	{
        public Guid Id { get; set; }

		public string ReportName { get; set; }

		public string ReportDescription { get; set; }

		public Scope Scope { get; set; }

		public IList<ReportFilter> Filters { get; set; }

		public ReportType ReportType { get; set; }

		public ReportExportFormat ExportFormat { get; set; }

		public string Recipients { get; set; }

		/// <summary>
		/// Uses the FrequencyType enum nested in ScheduleDefinition from SchedulingFramework.
		/// </summary>
		public ScheduleDefinition.FrequencyType Frequency { get; set; }

		public DateTime ScheduledDate { get; set; }

        public string SendNowRecipients { get; set; }
	}
}
