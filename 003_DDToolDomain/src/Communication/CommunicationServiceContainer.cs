/*
 * Keeps one instance per type, keyed only by the type's short Name, so same-named types from
 * different namespaces share a slot.
 */
using System;
using System.Collections.Generic;

namespace DDTool.Domain.Communication;

public class CommunicationServiceContainer
{
	readonly Dictionary<string, object> instances = new();

	public void RegisterItem<T>(T instance)
	{
		// A second registration for the same key throws instead of replacing the first.
		if (instances.TryAdd(GetInstanceTypeName<T>(), instance) is false)
		{
			throw new InvalidOperationException();
		}
	}

	public T GetItem<T>()
	{
		// Both an unregistered type and a stored null fail this pattern and throw.
		if (instances.GetValueOrDefault(GetInstanceTypeName<T>()) is not { } instance)
		{
			throw new NullReferenceException();
		}

		return (T)instance;
	}

	static string GetInstanceTypeName<T>() => typeof(T).Name;
}
