using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Resolves file paths recorded in an object file against an alias directory
    /// </summary>
    public static class ObjFileResolver
    {
        /// <summary>
        /// Builds a predicate that compares strings while ignoring case.
        /// </summary>
        private static Func<string, bool> StringComparerCaseInsensitive(string input)
        {
            return x => x.ToLower().Equals(input.ToLower());
        }

        /// <summary>
        /// Builds the path of relativeToGoldStandard relative to the folder part of
        /// goldStandardPath, using '\' only. Example: gold "C:\a\b\", file "C:\a\c\x.c" gives
        /// "..\c\x.c". If the paths share no folder, it returns "".
        /// </summary>
        static string getSourceFileRelativePath(string goldStandardPath, string relativeToGoldStandard)
        {
            string goldStandard = goldStandardPath;
            string relativeFile = relativeToGoldStandard;
            string ret;  // result
            int i = 0;  // counter for input drive file
            int j = -1;  // counter for result ( -1 ; means value is empty )

            // Build common part, ignoring letter case as Windows paths do
            for (; i < goldStandard.Length && i < relativeFile.Length; ++i)
            {
                if (char.ToLowerInvariant(goldStandard[i]) != char.ToLowerInvariant(relativeFile[i]))
                {
                    break;
                }
                // j records the last separator inside the common prefix, so the shared part always
                // ends at a folder boundary.
                if (goldStandard[i] == '\\')
                {
                    j = i;
                }
            }

            // If common part is empty -> return value
            if (j == -1)
            {
                return "";
            }

            // Build rest part
            ret = relativeFile.Substring(j + 1); // j=0 -> nothing is added;
            string commonPart = goldStandard.Substring(0, j);

            // j-1  because a file should also have only empty space at the end
            int lastSlashIndex = goldStandard.LastIndexOf('\\');
            if (lastSlashIndex >= 0)
            {
                goldStandard = goldStandard.Substring(0, lastSlashIndex);
                // Each folder stripped from gold above the common root adds one "..\" to the
                // result.
                while (goldStandard != commonPart)
                {
                    lastSlashIndex = goldStandard.LastIndexOf('\\');
                    if (lastSlashIndex >= 0)
                    {
                        goldStandard = goldStandard.Substring(0, lastSlashIndex);
                        ret = "..\\" + ret;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Resolves the original dir location if deviceFilePath is same as the original file path
        /// </summary>
        /// <param name="originalDir"></param>
        /// <param name="aliasDir"></param>
        /// <param name="fileToResolve"></param>
        /// <returns></returns>
        public static string Resolve(string originalDir, string aliasDir, string fileToResolve, List<string> filesAvailable = null)
        {
            // Both paths are normalised to backslashes, because the relative path logic splits
            // only on '\'.
            originalDir = originalDir.Replace('/', '\\');
            fileToResolve = fileToResolve.Replace('/', '\\');

            //file path should be relative, so get relative path of the file first
            string fileRelativePath = getSourceFileRelativePath(originalDir + "\\", fileToResolve);
            if (fileRelativePath == "") 
            {   
                //if common part between the paths is empty return immediately
                return "";
            }

            // Each leading "..\" moves one folder up from the end of aliasDir. Going past the root
            // returns "".
            aliasDir += "\\";
            int lastSlashIndex = aliasDir.Length - 1;
            int i = 0;

            // Adjust the path for uppder folders if relative path has ..\
            while (fileRelativePath[i] == '.' && fileRelativePath[i + 1] == '.' && fileRelativePath[i + 2] == '\\')
            {
                lastSlashIndex = aliasDir.LastIndexOf('\\', lastSlashIndex - 1); //search from second last folder
                if (lastSlashIndex == -1)
                {   //if we reached beyond root directory then return
                    return "";
                }

                //to support further levels of heirarchy
                i += 3;
            }

            //previous folder check is complete now form the path

            string resolvedFilePath = aliasDir.Substring(0, lastSlashIndex + 1) + fileRelativePath.Substring(i);
            // Only a path that exists is returned; otherwise the result is empty, the same as "not
            // resolvable".
            if (File.Exists(resolvedFilePath))
            {
                return resolvedFilePath;
            }
            else
            {
                return string.Empty;
            }
        }
    }


    /// <summary>
    /// Equality here is a case-insensitive containment check, so it is not symmetric. GetHashCode
    /// is case-sensitive, so hash-based lookups rarely treat strings as equal; it fits only linear,
    /// Contains-style searches.
    /// </summary>
    public class ObjFilePathComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return x.ToLower().Contains(y.ToLower());
        }

        public int GetHashCode(string obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return 0;
            }

            return obj.GetHashCode();
        }
    }
}
