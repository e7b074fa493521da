using System;
using System.Collections.Generic;


using System.Reflection;

namespace DRALETO.Framework.Test
{
    public class ConsoleTest
    {
        /// <summary>
        /// Filled anew by each ShowTest.
        /// </summary>
        IList<MethodInfo> testMethods = new List<MethodInfo>();
        #region public methods
        /// <summary>
        ///     Show and run tests
        /// </summary>
        /// <param name="t">Type containing test methods</param>
        public void ShowTest(Type t)
        {
            /***
             * Retrieve all methods in type t
             ***/
            MethodInfo[] ms = t.GetMethods();
            testMethods.Clear();

            /***
             * Identify all test methods in ms while filtering
             * based on the method name ending with the string 'Test'
             * and parameter list being empty
             ***/
            foreach (MethodInfo m in ms)
            {
                // Only parameterless methods whose name ends in "Test" are listed; an instance method
                // runs on a new instance of its type.
                if ((m.Name.EndsWith("Test")) && (m.GetParameters().Length == 0))
                    testMethods.Add(m);
            }

            /***
             * Our first display of the test methods
             ***/
            showTestMethods();

            /***
             * Start waiting for input.
             * This will be a loop structure that terminates with 'q' as menu selector
             ***/
            waitingForInput();
        }

        void showTestMethods()
        {

            int i = 0;
            foreach (MethodInfo m in testMethods)
                Console.WriteLine((i = i + 1) + ": " + m.Name);

            Console.WriteLine("Type 'q' to exit.");

        }
        void waitingForInput()
        {
            // Seeded with a non-Q key so the loop body runs at least once.
            ConsoleKeyInfo cki = new ConsoleKeyInfo('1', ConsoleKey.D1, false, false, false);
            while (cki.Key != ConsoleKey.Q)
            {
                cki = Console.ReadKey();
                if (cki.Key != ConsoleKey.Q)
                {
                    int choice = 0;
                    // Input is a single key, so only entries 1 to 9 can ever be chosen even when
                    // more are listed.
                    if (int.TryParse(cki.KeyChar.ToString(), out choice) && choice >= 1 && choice <= testMethods.Count)
                    {
                        Console.WriteLine();
                        Console.WriteLine("Executing " + testMethods[choice - 1].Name + "...");
                        try
                        {
                            // Exceptions thrown by the test arrive wrapped in
                            // TargetInvocationException, so the test's own message is printed.
                            MethodInfo m = testMethods[choice - 1];
                            m.Invoke(m.IsStatic ? null : Activator.CreateInstance(m.ReflectedType), null);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine((ex.InnerException ?? ex).Message);
                        }
                        showTestMethods();
                    }
                }
            }
            Console.WriteLine();
        }

        public void ShowException(Exception ex)
        {
            Console.WriteLine(ex.Message);
            Console.WriteLine("\n" + ex.StackTrace);
            // Walks the whole inner-exception chain; reassigning ex only changes the local copy,
            // not the caller's reference.
            while (ex.InnerException != null)
            {
                Console.WriteLine("\n" + ex.InnerException.Message);
                Console.WriteLine("\n" + ex.InnerException.StackTrace);
                ex = ex.InnerException;
            }
        }
        #endregion
    }
}
