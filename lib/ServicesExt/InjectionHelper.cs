using System;
using System.Collections.Concurrent;

namespace ServicesExt
{
    /// <summary>
    /// Простой локатор служб: сопоставление интерфейса с реализацией, новый экземпляр на каждый Resolve.
    /// </summary>
    public static class InjectionHelper
    {
        private static readonly ConcurrentDictionary<Type, Type> Registrations = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// Регистрирует реализацию TTo для TFrom; повторная регистрация заменяет прежнюю.
        /// </summary>
        public static void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            Registrations[typeof(TFrom)] = typeof(TTo);
        }

        /// <summary>
        /// Новый экземпляр зарегистрированной для T реализации.
        /// </summary>
        public static T Resolve<T>()
        {
            Type implementation;
            if (!Registrations.TryGetValue(typeof(T), out implementation))
                throw new InvalidOperationException("Не зарегистрирована реализация для " + typeof(T).FullName);
            return (T)Activator.CreateInstance(implementation);
        }
    }
}
