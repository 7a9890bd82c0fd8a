/*
 * Declares async load and save of a single LauncherMessageState value.
 */
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Details.Model
{
	public interface ILauncherMessageStateRepository
	{
		Task<LauncherMessageState> Load();
		Task Save(LauncherMessageState data);
	}
}
