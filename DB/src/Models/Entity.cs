/*
 * Base for stored models: a string key in column id, given a fresh lowercase GUID on construction,
 * which EF overwrites when loading rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Models
{
    [System.Serializable]
    public abstract class Entity : IEntity
    {
        [Key]
        [Column("id")]
        public String ID { get; set; }

        public Entity()
        {
            if (String.IsNullOrEmpty(ID))
                ID = Guid.NewGuid().ToString().ToLower();
        }

    }
}
