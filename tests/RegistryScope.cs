using System;
using Microsoft.Win32;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>Tests that write to Mono's registry or use the web host run one at a time.</summary>
    [CollectionDefinition("Machine", DisableParallelization = true)]
    public class MachineCollection : ICollectionFixture<WebHost>
    {
    }

    /// <summary>Removes, at its end, a LocalMachine key that a test made and that did not exist before.</summary>
    sealed class RegistryScope : IDisposable
    {
        private readonly string key;
        private readonly bool existed;

        public RegistryScope(string key)
        {
            this.key = key;
            using (RegistryKey found = Registry.LocalMachine.OpenSubKey(key))
            {
                existed = found != null;
            }
        }

        public void Dispose()
        {
            if (!existed)
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }
    }
}
