/*
 * Drives the configuration form through reflection: Control reads its private fields, Enter fills
 * the two URI boxes, and Apply invokes the Apply click handler while a timer answers each box it
 * opens. The tests then check what was written under SiteKey, read back by Value, along with the
 * captions collected in messages and the ErrorProvider texts. Message boxes are modal, so each
 * call to Apply returns only once the timer has closed every box the handler showed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Fendetra.TeamSystem.Scrum.SFTSConfigWSS;
using Microsoft.Win32;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>Drives frmMain through its own handlers (under Xvfb), answering its message boxes.</summary>
    [Collection("Machine")]
    public class SFTSConfigTests
    {
        /// <summary>
        /// Value reads every stored setting from this key: port 8090 and the site path of the URI
        /// that the tests enter.
        /// </summary>
        const string SiteKey = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\Servers\8090\scrum";

        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test starts with a fresh
        /// form and an empty message list.
        /// </summary>
        readonly frmMain form = new frmMain();
        /// <summary>
        /// Captions pile up across all Apply calls in a test, so messages.Last() belongs to the box
        /// shown most recently.
        /// </summary>
        readonly List<string> messages = new List<string>();

        /// <summary>
        /// GetField returns null for a name the form lacks, so a wrong field name fails with
        /// NullReferenceException rather than a clear message.
        /// </summary>
        T Control<T>(string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Clicks Apply; the caption of each message box it shows is recorded, and the box answered.</summary>
        void Apply(DialogResult answer)
        {
            // A Windows Forms timer ticks through the message loop that a modal box runs, so it
            // can close the box while the click handler is still blocked inside it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // ToList takes a snapshot first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    messages.Add(open.Text);
                    // Setting DialogResult before Close makes the box return this answer to the
                    // code that showed it.
                    open.DialogResult = answer;
                    open.Close();
                }
            };
            timer.Start();
            // Invoke runs the handler synchronously, with the form as sender, so stopping the
            // timer afterwards keeps a later tick from closing windows outside this call.
            typeof(frmMain).GetMethod("btnApply_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
            timer.Stop();
        }

        /// <summary>
        /// Setting Text raises TextChanged, and the enabling test depends on that to update
        /// btnApply.
        /// </summary>
        void Enter(string site, string tfs)
        {
            Control<TextBox>("txtWSSUri").Text = site;
            Control<TextBox>("txtTfsUri").Text = tfs;
        }

        /// <summary>
        /// Returns null when nothing was written, and the refused-site test asserts exactly that.
        /// </summary>
        static string Value(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SiteKey))
            {
                return key == null ? null : (string)key.GetValue(name);
            }
        }

        [Fact]
        public void ApplyWritesTheSiteWithTheDefaultEventingServiceAndAsksBeforeOverwriting()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                Enter("http://127.0.0.1:8090/Scrum", "http://tfs:8080");
                Assert.True(Control<Button>("btnApply").Enabled);
                // One box, answered OK, gets the caption Configuration Applied. The TFS URI with
                // port 8080 is stored with a trailing slash, and the default eventing URI keeps
                // the TFS host but has no port.
                Apply(DialogResult.OK);
                Assert.Equal("http://tfs:8080/", Value("TfsServerUri"));
                Assert.Equal("http://tfs/", Value("EventServerUri"));
                Assert.Equal("Configuration Applied", messages.Last());

                // The site is the same with a different TFS URI, so the handler asks before
                // overwriting. Answering No keeps the first value and marks the site box Already
                // configured.
                Enter("http://127.0.0.1:8090/Scrum", "http://other:8080");
                Apply(DialogResult.No);
                Assert.Equal("SFTSConfigWss", messages.Last());
                Assert.Equal("http://tfs:8080/", Value("TfsServerUri"));
                Assert.Equal("Already configured", Control<ErrorProvider>("errorProvider").GetError(Control<TextBox>("txtWSSUri")));
            }
        }

        [Fact]
        public void InvalidFieldsAreMarkedAndASiteWithoutAPathIsRefused()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                // With the default eventing service off, the eventing box is checked too. Here
                // both it and the TFS value, which has no scheme, fail.
                Control<CheckBox>("chkUseDefaultEventService").Checked = false;
                Control<TextBox>("txtEventingService").Text = "not a uri";
                Enter("http://127.0.0.1:8090/Scrum", "tfs");
                Apply(DialogResult.OK);
                var errors = Control<ErrorProvider>("errorProvider");
                // GetError returns an empty string, not null, for a control without an error.
                Assert.Equal("", errors.GetError(Control<TextBox>("txtWSSUri")));
                Assert.Equal("Invalid Uri", errors.GetError(Control<TextBox>("txtTfsUri")));
                Assert.Equal("Invalid Uri", errors.GetError(Control<TextBox>("txtEventingService")));
                Assert.False(Control<Button>("btnApply").Enabled);

                Control<CheckBox>("chkUseDefaultEventService").Checked = true;
                // A site URI whose path is only a slash names no site, so an Error box appears and
                // no key is created.
                Enter("http://127.0.0.1:8090/", "http://tfs:8080");
                Apply(DialogResult.OK);
                Assert.Equal("Error", messages.Last());
                Assert.Equal("Invalid Uri", errors.GetError(Control<TextBox>("txtWSSUri")));
                Assert.Null(Value("TfsServerUri"));
            }
        }

        [Fact]
        public void ApplyIsEnabledOnlyWhenTheNeededFieldsHaveText()
        {
            var apply = Control<Button>("btnApply");
            var useDefault = Control<CheckBox>("chkUseDefaultEventService");
            // No registry scope is needed here, because Apply is never clicked; only the enabling
            // rules are checked. The eventing box counts only while the default box is unchecked.
            Enter("http://127.0.0.1:8090/Scrum", "");
            Assert.False(apply.Enabled);
            Enter("http://127.0.0.1:8090/Scrum", "http://tfs:8080");
            Assert.True(apply.Enabled);
            useDefault.Checked = false;
            Assert.False(apply.Enabled);
            Control<TextBox>("txtEventingService").Text = "http://events:80";
            Assert.True(apply.Enabled);
            Control<TextBox>("txtEventingService").Text = "";
            useDefault.Checked = true;
            Assert.True(apply.Enabled);
        }
    }
}
