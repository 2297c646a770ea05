/*
 * Exercises Dll, which loads a class from an assembly file and calls its init, exec and uninit
 * methods by name, and the service helpers in SystemService and Scm. Plugin records each call in a
 * string, so DllTests.Run can return one text per run and compare it exactly. ServiceTests walks
 * one service through install, start-type changes and removal.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Com.DllUtil;
using Com.ScmUtil;
using Xunit;

namespace Com.Util.Tests
{
    /// <summary>A plug-in class, loaded from this assembly's file through Dll.</summary>
    public class Plugin
    {
        /// <summary>
        /// Holds one token per init call. Exec writes it out, so only init calls made before Exec
        /// show up in the result.
        /// </summary>
        string calls = "";
        string output;

        public void Init0() { calls += "init0;"; }
        public void Init1(string config) { calls += "init1:" + config + ";"; }
        public void Init4(string config, string output, string succeeded, string failed) { calls += "init4:" + string.Join(",", config, output, succeeded, failed) + ";"; }
        public void Init5(string config, string output, string succeeded, string discarded, string failed) { calls += "init5:" + string.Join(",", config, output, succeeded, discarded, failed) + ";"; }
        public void Exec(string file) { output = file; File.WriteAllText(file, calls + "exec;"); }
        /// <summary>
        /// Appends to the path that Exec remembered, so Uninit depends on Exec having run first on
        /// the same instance.
        /// </summary>
        public void Uninit() { File.AppendAllText(output, "uninit"); }
    }

    public class DllTests
    {
        /// <summary>
        /// Passes the DllParameter fields straight to the Dll constructor, then calls initialize,
        /// Execute and Uninitialize in that order. The returned text is the init token, then
        /// "exec;", then "uninit".
        /// </summary>
        static string Run(string init, Action<Dll> initialize)
        {
            string file = Path.Combine(TestDir.New("dll"), "calls.txt");
            DllParameter parameter = new DllParameter { File = typeof(Plugin).Assembly.Location, Cls = typeof(Plugin).FullName, Init = init, Uninit = "Uninit", Exec = "Exec" };
            Dll dll = new Dll(parameter.File, parameter.Cls, parameter.Init, parameter.Uninit, parameter.Exec);
            initialize(dll);
            dll.Execute(file);
            dll.Uninitialize();
            return File.ReadAllText(file);
        }

        [Fact]
        public void PluginClassIsCreatedAndItsMethodsCalled()
        {
            Assert.Equal("init1:app.cfg;exec;uninit", Run("Init1", d => d.Initialize("app.cfg")));
        }

        [Fact]
        public void InitializeArgumentsFollowParameterCount()
        {
            Action<Dll> five = d => d.Initialize("c", "o", "s", "d", "f");
            // Init0 still runs when given one argument, which gives "init0;". Given five arguments
            // it does not run, leaving "exec;uninit". Init4 receives the first, second, third and
            // fifth arguments and drops "d". An empty init name calls nothing.
            Assert.Equal("init0;exec;uninit", Run("Init0", d => d.Initialize("c")));
            Assert.Equal("exec;uninit", Run("Init0", five));
            Assert.Equal("init1:c;exec;uninit", Run("Init1", five));
            Assert.Equal("init4:c,o,s,f;exec;uninit", Run("Init4", five));
            Assert.Equal("init5:c,o,s,d,f;exec;uninit", Run("Init5", five));
            Assert.Equal("exec;uninit", Run("", five));
        }

        [Fact]
        public void DllWithoutExecuteNameDoesNotExecute()
        {
            string file = Path.Combine(TestDir.New("dll_noexec"), "calls.txt");
            // A null exec name makes Execute call nothing, and Init1 only records into Plugin's
            // field, so no file appears.
            Dll dll = new Dll(typeof(Plugin).Assembly.Location, typeof(Plugin).FullName, "Init1", null);
            dll.Initialize(file);
            dll.Execute(file);
            Assert.False(File.Exists(file));
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void ServiceIsInstalledManualSwappedToAutomaticAndBackThenDeleted()
        {
            // The name must not exist beforehand, because creating an existing name returns false,
            // as asserted below.
            const string name = "ComUtilTestService";
            Assert.True(SystemService.InstallService(name, "Test service", "/bin/true"));
            Assert.Equal(ServiceStartMode.Manual, Scm.QueryServiceStartType(name));
            Assert.True(SystemService.CanAutomatic(name));
            Assert.False(SystemService.IsAutomatic(name));

            // The first ChangeStartType moves Manual to Automatic and reports true. The second
            // reports false yet puts the service back on Manual.
            Assert.True(SystemService.ChangeStartType(name));
            Assert.True(SystemService.IsAutomatic(name));
            Assert.False(SystemService.ChangeStartType(name));
            Assert.Equal(ServiceStartMode.Manual, Scm.QueryServiceStartType(name));
            Assert.False(Scm.CreateService(name, "Again", "/bin/true"));
            Assert.False(SystemService.InstallService(name, "Again", "/bin/true"));

            Assert.True(SystemService.UninstallService(name));
            // After uninstalling, the query reports Disabled rather than failing, and a further
            // delete returns false.
            Assert.Equal(ServiceStartMode.Disabled, Scm.QueryServiceStartType(name));
            Assert.False(SystemService.CanAutomatic(name));
            Assert.False(Scm.DeleteService(name));
        }

        [Fact]
        public void CanStartAndCanStopAreFalseForUnknownService()
        {
            Assert.False(SystemService.CanStart("ComUtilNoSuchService"));
            Assert.False(SystemService.CanStop("ComUtilNoSuchService"));
        }
    }
}
