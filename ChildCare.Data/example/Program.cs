// An example caller of the ChildCare data library: runs the self-tests Tester() and
// TestDatabase(...) of each of the six data classes against the database and prints each result.
using System;

namespace ChildCare
{
    /// <summary>
    /// Runs the Tester and TestDatabase self-checks of the six data classes in turn and prints each
    /// pair on the console.
    /// </summary>
    static class Example
    {
        static bool TestDatabase(Func<bool, string, string, string, bool> testDatabase)
        {
            // Passes true as the first argument together with the library's default database name,
            // user and password, so every class is checked against the same database.
            return testDatabase(true, IdLibrary.DEFT_DBNAME, IdLibrary.DEFT_USERID, IdLibrary.DEFT_USERPASSWORD);
        }

        static int Main()
        {
            var classes = new (string Name, Func<bool> Tester, Func<bool, string, string, string, bool> TestDatabase)[]
            {
                ("ParentHoursItem", ParentHoursItem.Tester, ParentHoursItem.TestDatabase),
                ("ParentHoursList", ParentHoursList.Tester, ParentHoursList.TestDatabase),
                ("ChildHoursItem", ChildHoursItem.Tester, ChildHoursItem.TestDatabase),
                ("ChildHoursList", ChildHoursList.Tester, ChildHoursList.TestDatabase),
                ("AuthorizedHoursItem", AuthorizedHoursItem.Tester, AuthorizedHoursItem.TestDatabase),
                ("AuthorizedHoursList", AuthorizedHoursList.Tester, AuthorizedHoursList.TestDatabase),
            };
            // Starts true and is cleared by any class whose Tester or TestDatabase returns false;
            // both checks still run and print for every class.
            bool allPassed = true;
            foreach (var c in classes)
            {
                bool tester = c.Tester();
                bool database = TestDatabase(c.TestDatabase);
                Console.WriteLine(c.Name + ": Tester() = " + tester + ", TestDatabase(true, ...) = " + database);
                allPassed &= tester && database;
            }
            // Exit code 0 when all twelve checks passed, 1 otherwise.
            return allPassed ? 0 : 1;
        }
    }
}
