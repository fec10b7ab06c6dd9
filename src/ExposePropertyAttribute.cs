/*
 * Marker attribute with no data, allowed only on properties.
 */
using System;
using System.Security.Permissions;

using UnityEngine;

[AttributeUsage(AttributeTargets.Property)]
public class  ExposePropertyAttribute : Attribute
{
    public ExposePropertyAttribute()
    {
    }
}
