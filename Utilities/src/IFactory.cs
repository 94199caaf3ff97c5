using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Interface that all Factory Implementations must support
    /// </summary>
    /// <typeparam name="T">Business Object Type that this type of factory "produces"</typeparam>
    public interface IFactory<T> where T : Utilities.Business
    {
        /// <summary>
        /// Raised by DeleteAll; handler signatures are fixed by the nested delegates in
        /// Factory&lt;T&gt;, so implementations must depend on that class.
        /// </summary>
        event Factory<T>.AllObjectsDeletedEventHandler AllObjectsDeleted;
        /// <summary>
        /// Creates a new object
        /// </summary>
        /// <returns>new object</returns>
        T Create();
        
        /// <summary>
        /// Deletes a single object from the database 
        /// </summary>
        /// <param name="obj">object</param>
        void Delete(T obj);

        /// <summary>
        /// Deletes all objects from the database
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// Gets all objects in the database
        /// </summary>
        /// <returns>List<T></returns>
        List<T> GetAll();
        
        /// <summary>
        /// Gets an object by id
        /// </summary>
        /// <param name="id">guid - object id</param>
        /// <returns>object</returns>
        T GetObject(Guid id);

        /// <summary>
        /// Raised by Delete; ObjectsUpdated below is raised by Update, which only changes stored
        /// objects and never inserts new ones.
        /// </summary>
        event Factory<T>.ObjectsDeletedEventHandler ObjectsDeleted;
        /// <summary>
        /// Subscribers rely on this event to refresh views after Update, so implementations must
        /// raise it after saving.
        /// </summary>
        event Factory<T>.ObjectsUpdatedEventHandler ObjectsUpdated;
        /// <summary>
        /// Public so callers can raise ObjectsUpdated for one object changed outside Update.
        /// </summary>
        void onObjectUpdated(T obj);
        
        /// <summary>
        /// Updates a list of objects
        /// Note: this does not create objects
        /// </summary>
        /// <param name="arrObjects">List<T></param>
        void Update(List<T> arrObjects);

        /// <summary>
        /// Updates a single object in the database
        /// Note: this does not create objects in the database
        /// </summary>
        /// <param name="obj">object</param>
        void Update(T obj);
    }
}
