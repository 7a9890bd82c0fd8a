/*
 * Declares async save and load of FtuProgress, with no delete.
 */
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Ftu.Model
{
	public interface IFtuStateRepository
	{
		Task Save(FtuProgress state);
		Task<FtuProgress> Load();
	}
}
