/*
 * Declares async save, load and delete of the stored FtuInProgressStatus.
 */
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Ftu.Model
{
	public interface IFtuInProgressStatusRepository
	{
		Task Save(FtuInProgressStatus state);
		Task<FtuInProgressStatus> Load();
		Task Delete();
	}
}
