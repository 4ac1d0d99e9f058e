/*
 * Declares Language lookup by two-letter code, plus a default, the full list, all codes, and a
 * filtered search.
 */
using System.Collections.Generic;
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces
{
    public interface ILanguageService
    {
        Language Get(string iso2);

        Language GetDefault();

        List<Language> GetAll();

        List<string> GetAllIso2();

        List<Language> Search(string filter);
    }
}
