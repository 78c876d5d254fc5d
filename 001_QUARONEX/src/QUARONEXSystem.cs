/*
 * Exposes one public static read-only integer, set once when the type initializes.
 */
using System;

using UnityEngine;

namespace QUARONEX
{
    public sealed class QUARONEXSystem
    {
        public static readonly int Version = 365;
    }
}
