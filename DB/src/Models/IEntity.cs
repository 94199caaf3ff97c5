/*
 * Requires a settable string ID; Entity implements it.
 */
using System;
namespace DB.Models
{

    public interface IEntity
    {
        String ID { get; set; }
    }
}
