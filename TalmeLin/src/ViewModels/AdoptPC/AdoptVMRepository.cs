/*
 * Keeps one view model per type for the adoption flow in a static dictionary. Every step that asks
 * for a type gets the same instance until it is replaced or Dispose clears the cache.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using System;
    using System.Collections.Generic;

    public static class AdoptVMRepository
    {
        private static Dictionary<Type, IAdoptViewModel> _vmRepository;
        private static Dictionary<Type, IAdoptViewModel> VmRepository
        {
            get
            {
                if (_vmRepository == null)
                    _vmRepository = new Dictionary<Type, IAdoptViewModel>();

                return _vmRepository;
            }
            set
            {
                _vmRepository = value;
            }
        }

        public static IAdoptViewModel Get(Type type)
        {
            try
            {
                 // A missing type is created through its parameterless constructor, and the type
                 // must implement IAdoptViewModel or the cast throws.
                 if(!VmRepository.ContainsKey(type))
                      Add(type);

                return VmRepository[type];
            }
            catch (Exception)
            {

                throw;
            }
        }

        public static void Add(Type type)
        {
            try
            {
                 if(!VmRepository.ContainsKey(type))
                      VmRepository.Add(type, (IAdoptViewModel)Activator.CreateInstance(type));
            }
            catch (Exception)
            {

                throw;
            }
        }

        public static void Add(Type type, IAdoptViewModel viewModel)
        {
            try
            {
                // Unlike Add(Type), this overload replaces an existing entry.
                if(!VmRepository.ContainsKey(type))
                {
                    VmRepository.Add(type, viewModel);
                }
                else
                {
                    VmRepository[type] = viewModel;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public static void Dispose()
        {
            // Dropping the dictionary lets the VmRepository getter create an empty one on next
            // use.
            VmRepository = null;
        }
    }
}
