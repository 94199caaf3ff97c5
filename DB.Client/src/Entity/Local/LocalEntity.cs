/*
 * Base class for local entities whose string key, stored in column localid, is set by the client
 * rather than generated by the database.
 */
using DB.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity.Local
{
    public class LocalEntity : DB.Models.Entity
    {
        [Key]
        [Column("localid")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string ID { get; set; }

        public LocalEntity()
        {
            // ID is still null at this point, so every new instance gets a lowercase GUID; an
            // object initializer that sets ID runs after this and replaces it.
            if (string.IsNullOrEmpty(ID))
            {
                ID = Guid.NewGuid().ToString().ToLower();
            }
        }
    }
}
