/*
 * Declares reads for the current points info, the logged-in user's profile and a paged points
 * history.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
	public interface IReferralProgramService
	{
		Task<ResponseModel<ReferralProgram>> GetCurrentPointsInfo();
		Task<ResponseModel<UserProfile>> GetCurrentLoggedInUser();
		/// <summary>
		/// Defaults are page 1, size 10, ordered by "CreatedOn", no filter, ascending; page is
		/// nullable.
		/// </summary>
		Task<ResponseModel<PointHistoryResult>> GetPointsLogs(
			int? page = 1, int size = 10, string orderBy = "CreatedOn",
			string filter = null, bool ascending = true);
    }
}
