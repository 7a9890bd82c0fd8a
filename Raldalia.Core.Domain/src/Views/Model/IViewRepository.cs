/*
 * Generic async save, load and delete of one stored value of type T.
 */
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Views.Model
{
	public interface IViewRepository<T>
	{
		Task Save(T data);

		Task<T> Load();

		Task Delete();
	}
}
