/*
 * Declares an empty data-access class that has no members or behaviour.
 */
using AutoScale.dbHelper;
using System.Data.SqlClient;
using AutoScale.Model;

namespace AutoScale.DAL
{
    public class D_MultiLanguage
    {
       
    }
}
