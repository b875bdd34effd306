/*
 * Interface for components that report the base class type they register under.
 */
using System;
using UnityEngine;

public interface IRegisteredComponent
{
	Type GetRegisteredComponentBaseClassType();
}
