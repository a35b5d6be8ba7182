/*
 * Declares a callback that receives one list whose items must derive from Entity.
 */
using System.Collections.Generic;

namespace Ixnerix.Solvorix.Core
{
	public delegate void AsyncListPopulationDoneCallback<T>(IList<T> entityList) where T : Entity;
}
