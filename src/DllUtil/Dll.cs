/*
 * Loads an assembly from a file path, creates one instance of the named class with its
 * parameterless constructor, and looks up as many as three public methods on it by name.
 * Initialize, Uninitialize and Execute each invoke their method on that same instance through
 * reflection, so any state the loaded class keeps carries from one call to the next. A method
 * whose name was null or empty, or that GetMethod did not find, stays null, and its call does
 * nothing.
 */
using System;
using System.Reflection;

namespace Com.DllUtil
{
    /// <summary>
    /// Dll の概要の説明です。
    /// </summary>
    public class Dll
    {
        /// <summary>
        /// The one instance that every reflective call targets; it lives as long as this Dll
        /// object.
        /// </summary>
        private object theObject;

        /// <summary>
        /// Null means the matching call is skipped silently rather than failing.
        /// </summary>
        private MethodInfo initializeMethod;
        private MethodInfo uninitializeMethod;
        private MethodInfo executeMethod;

        public Dll(string fileName, string className, string initMethodName, string uninitMethodName, string execMethodName)
        {
            Type type = Assembly.LoadFile(fileName).GetType(className);
            this.theObject = Activator.CreateInstance(type);
            if (initMethodName != null && initMethodName.Length > 0) this.initializeMethod = type.GetMethod(initMethodName);
            if (uninitMethodName != null && uninitMethodName.Length > 0) this.uninitializeMethod = type.GetMethod(uninitMethodName);
            if (execMethodName != null && execMethodName.Length > 0) this.executeMethod = type.GetMethod(execMethodName);
        }

        /// <summary>
        /// Same as the five-argument form, but executeMethod stays null, so Execute does nothing.
        /// </summary>
        public Dll(string fileName, string className, string initMethodName, string uninitMethodName)
        {
            Type type = Assembly.LoadFile(fileName).GetType(className);
            this.theObject = Activator.CreateInstance(type);
            if (initMethodName != null && initMethodName.Length > 0) this.initializeMethod = type.GetMethod(initMethodName);
            if (uninitMethodName != null && uninitMethodName.Length > 0) this.uninitializeMethod = type.GetMethod(uninitMethodName);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="fileName"></param>
        /// <remarks>
        /// パラメータを持つメソッドの場合
        ///   パラメータは、FileNameです。
        /// パラメータを持たないメソッドの場合
        ///   パラメータなしで呼び出します。
        /// </remarks>
        public void Initialize(string fileName)
        {
            if (this.initializeMethod != null)
            {
                // The parameter count picks the argument list: none for zero parameters, the file
                // name for one; two or more invoke nothing.
                int numParameters = initializeMethod.GetParameters().Length;

                switch (numParameters)
                {
                    case 0: initializeMethod.Invoke(this.theObject, null); break;
                    case 1: initializeMethod.Invoke(this.theObject, new object[] { fileName }); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="configFile"></param>
        /// <param name="outputDirectory"></param>
        /// <param name="succeededDirectory"></param>
        /// <param name="discardedDirectory"></param>
        /// <param name="failedDirectory"></param>
        /// <remarks>
        /// パラメータを持つメソッドの場合
        ///   パラメータは、FileName、OutputDirectory、SucceededDirectory、FailedDirectoryです。
        /// パラメータを持たないメソッドの場合
        ///   無視します。
        /// </remarks>
        public void Initialize(string configFile, string outputDirectory, string succeededDirectory, string discardedDirectory, string failedDirectory)
        {
            if (this.initializeMethod != null)
            {
                // The count picks the arguments: one passes only configFile, four leave out
                // discardedDirectory, five pass all; 0, 2, 3 and more than 5 invoke nothing.
                int numParameters = initializeMethod.GetParameters().Length;

                switch (numParameters)
                {
                    case 0: break;
                    case 1: initializeMethod.Invoke(this.theObject, new object[] { configFile }); break;
                    case 2: break;
                    case 3: break;
                    case 4: initializeMethod.Invoke(this.theObject, new object[] { configFile, outputDirectory, succeededDirectory, failedDirectory }); break;
                    case 5: initializeMethod.Invoke(this.theObject, new object[] { configFile, outputDirectory, succeededDirectory, discardedDirectory, failedDirectory }); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        public void Uninitialize()
        {
            // Invoked with no arguments, so a target that declares parameters makes Invoke throw.
            if (this.uninitializeMethod != null) uninitializeMethod.Invoke(this.theObject, null);
        }

        /// <summary>
        /// 処理の実行
        /// </summary>
        public void Execute(string fileName)
        {
            // Exactly one argument is passed whatever the target declares; exceptions from the
            // target arrive wrapped in TargetInvocationException.
            if (this.executeMethod != null) executeMethod.Invoke(this.theObject, new object[] { fileName });
        }
    }
}
