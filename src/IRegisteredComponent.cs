/*
 * Lets a component report the Type of its registered base class.
 */
using System;

public interface IRegisteredComponent
{
    Type GetRegisteredComponentBaseClassType();
}
