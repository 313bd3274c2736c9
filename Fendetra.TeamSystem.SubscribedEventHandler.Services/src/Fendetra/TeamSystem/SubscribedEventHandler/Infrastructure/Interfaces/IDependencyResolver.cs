/*
 * Declares one generic lookup that returns an implementation for the requested type T.
 */
namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
  public interface IDependencyResolver
  {
    T GetImplementationOf<T>();
  }
}
