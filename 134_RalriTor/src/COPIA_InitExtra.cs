/*
 * Carries four optional settings as nullable properties, so a value left unset stays null and can
 * be told apart from zero or false.
 */
using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using RalriTor.Helper;

namespace RalriTor
{
    public class COPIA_InitExtra
    {
        public Int32? lock_stale_minutes { get; set; }
        public Int32? batch_update_size { get; set; }
        public Boolean? log_sql_to_console { get; set; }
        public String connectStringExtra { get; set; }
    }
}
