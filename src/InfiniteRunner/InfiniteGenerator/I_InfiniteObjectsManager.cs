/*
 * Declares what an object manager offers the generator: fetching objects by local index and type,
 * converting between local and object indices, parenting, counting, and picking the next index
 * from spawn data.
 */
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    public interface I_InfiniteObjectsManager
    {
        GameplayObject GetObject(int localIndex, ObjectType objectType);
        void AssignParent(InfiniteObject infiniteObject);
        int LocalIndexToObjectIndex(int localIndex, ObjectType objectType);
        int ObjectIndexToLocalIndex(int objectIndex, ObjectType objectType);
        GameplayObject LocalIndexToInfiniteObject(int localIndex, ObjectType objectType);
        int GetTotalObjectCount();
        int GetNextObjectIndex(ObjectType objectType, ObjectSpawnData spawnData);
    }

    /// <summary>
    /// Being a struct, each GetNextObjectIndex call gets its own copy, and unset fields default to
    /// false or 0.
    /// </summary>
    public struct ObjectSpawnData
    {
        public bool needsInstantating;
        public bool useWidthBuffer;
        public int slotPositions;
        public int section;
        public bool sectionStart;
        public bool sectionEnd;
        public int prevSection;
    }
}
