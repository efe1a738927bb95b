namespace JalveVex.Gears.Example
{
    using System;
    using JalveVex.Gears;

    /// <summary>
    /// Lists the registered IFilters and prints the text of each file given as an argument.
    /// </summary>
    internal static class Example
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        /// <param name="args">The paths of the files to read.</param>
        /// <returns>0, or 1 when no path is given.</returns>
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Example FILE...");
                return 1;
            }

            bool anyFilter = false;
            foreach (IFilterInfo info in IFilterHelper.IFiltersInfo)
            {
                anyFilter = true;
                Console.WriteLine("{0} | {1} | {2} | {3}", info.Title, info.DllName, info.ClassID, info.GetExtensionsString(", "));
            }
            if (!anyFilter)
            {
                Console.WriteLine("No IFilter is registered.");
            }

            foreach (string path in args)
            {
                Console.WriteLine("{0}: supported: {1}", path, IFilterHelper.IsSupported(path));
                string text = IFilterHelper.GetText(path);
                if (text == null)
                {
                    Console.WriteLine("{0}: no filter could read it.", path);
                }
                else
                {
                    Console.WriteLine(text);
                }
            }
            return 0;
        }
    }
}
