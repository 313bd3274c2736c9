using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>Tests that write to Mono's registry or use the web host run one at a time.</summary>
    [CollectionDefinition("Machine", DisableParallelization = true)]
    public class MachineCollection : ICollectionFixture<WebHost>
    {
    }

    /// <summary>
    /// Gives a test a LocalMachine key emptied, and puts back at its end exactly the keys and values
    /// the key held before, whatever the test changed.
    /// </summary>
    sealed class RegistryScope : IDisposable
    {
        private readonly string key;
        private readonly List<string> keys = new List<string>();
        private readonly List<Tuple<string, string, object, RegistryValueKind>> values = new List<Tuple<string, string, object, RegistryValueKind>>();

        public RegistryScope(string key)
        {
            this.key = key;
            using (RegistryKey found = Registry.LocalMachine.OpenSubKey(key))
            {
                if (found != null) Read(found, key);
            }
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        private void Read(RegistryKey found, string path)
        {
            keys.Add(path);
            foreach (string name in found.GetValueNames())
            {
                values.Add(Tuple.Create(path, name, found.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), found.GetValueKind(name)));
            }
            foreach (string name in found.GetSubKeyNames())
            {
                using (RegistryKey child = found.OpenSubKey(name)) Read(child, path + "\\" + name);
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            foreach (string path in keys) Registry.LocalMachine.CreateSubKey(path).Dispose();
            foreach (var value in values)
            {
                using (RegistryKey found = Registry.LocalMachine.CreateSubKey(value.Item1)) found.SetValue(value.Item2, value.Item3, value.Item4);
            }
        }
    }
}
