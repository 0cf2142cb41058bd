/*
 * Turns integer metadata tokens into runtime type and field handles, resolved against the first
 * module of the assembly that declares MetadataResolver.
 */
using System;
using Bootstrap;

namespace MetadataTools
{
    internal class MetadataResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return MetadataResolver.ModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        internal static RuntimeFieldHandle ResolveFieldHandle(int token)
        {
            return MetadataResolver.ModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        public MetadataResolver()
        {
            Initializer.Initialize();
        }

        static MetadataResolver()
        {
            Initializer.Initialize();
            // Runs before any static member is used, so both resolve methods always find this
            // handle already set.
            MetadataResolver.ModuleHandle = typeof(MetadataResolver).Assembly.GetModules()[0].ModuleHandle;
        }

        internal static ModuleHandle ModuleHandle;
    }
}
