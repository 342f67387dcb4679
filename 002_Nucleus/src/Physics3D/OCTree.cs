using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Represents an OCTree for fast culling and collision detection
    /// </summary>
    public class OCTree : PhysicObject3D
    {
        #region Debug

        /// <summary>
        /// [Debug] Total nodes for all OCTree elements.
        /// </summary>
        private static float generalTotalNodes;

        /// <summary>
        /// [Debug] Total nodes for all OCTree elements.
        /// </summary>
        public static float GeneralTotalNodes { get { return generalTotalNodes; } set { generalTotalNodes = value; } }

        /// <summary>
        /// [Debug] Total nodes for all OCTree elements.
        /// </summary>
        public static float GeneralCurrentNodes { get; set; }

        /// <summary>
        /// [Debug] Total nodes.
        /// </summary>
        private int totalNodes = 0;

        #endregion
        
        /// <summary>
        /// Indicates that the OCTree can be added and removed nodes on demand.
        /// </summary>
        public bool IsOnDemand { get; set; }


        /// <summary>
        /// Dictionary of on demand nodes.
        /// </summary>
        public Dictionary<string, OCTreeNode> OnDemandNodes = new Dictionary<string, OCTreeNode>();



        /// <summary>
        /// Returns the root node of the OCTree
        /// </summary>
        [NSerialize]
        public OCTreeNode Root { get; set; }

        /// <summary>
        /// Determines if the tree is loaded.
        /// </summary>
        public bool IsLoaded { get { return Root != null; } }

        /// <summary>
        /// [Debug]. Returns total nodes.
        /// </summary>
        public int TotalNodes { get { return totalNodes; } set { totalNodes = value; GeneralTotalNodes += totalNodes; } }


        /// <summary>
        /// OCTree constructor. The tree is not built yet.
        /// </summary>
        /// <param name="onDemand">Indicates if nodes are added on demand</param>
        public OCTree(bool onDemand)
        {
            // Every tree shares this same ID, unlike the unique one set by the base constructor.
            ID = "OCTree";

            // Static is the only type the override below keeps; any later Dynamic assignment is
            // ignored.
            ObjectType = PhysicObjectType.Static;

            // Assign.
            IsOnDemand = onDemand;
        }

        /// <summary>
        /// Object Type.
        /// </summary>
        public override PhysicObjectType ObjectType
        {
            get
            {
                return base.ObjectType;
            }
            // The base constructor first tries to set Dynamic, which is dropped here, so the value
            // stays at its default until the line above sets Static.
            set
            {
                // Only static can be an octree
                if (value != PhysicObjectType.Dynamic)
                    base.ObjectType = value;
            }
        }

        public OCTree()
            : this(false)
        {
            
        }

        /// <summary>
        /// Add a node to the OCTree.
        /// </summary>
        /// <param name="node"></param>
        public void Add(OCTreeNode node)
        {
            // Dictionary.Add throws on a duplicate node ID, so each node can be added once.
            OnDemandNodes.Add(node.ID, node);
            // The whole parent and child linkage is rebuilt on every add, which is linear in the
            // node count each time.
            UpdateOctree();
            // The shared debug counter rises only when Add does not throw.
            GeneralCurrentNodes++;
        }

        /// <summary>
        /// Update Octree.
        /// </summary>
        public void UpdateOctree()
        {

            // Ordering by Index makes the choice among several depth-zero nodes the one with the
            // lowest index.
            var orderedList = OnDemandNodes.Values.OrderBy(o => o.Index);

            // If no depth-zero node has arrived yet, the previous root is kept, possibly null.
            if (orderedList.Count(n => n.Depth == 0) > 0)
                Root = orderedList.FirstOrDefault(n => n.Depth == 0);


            // Remove children
            foreach (var node in OnDemandNodes.Values)
            {
                // Child lists are cleared first so rebuilding does not duplicate links made on
                // earlier calls.
                node.Children = new List<OCTreeNode>();
            }

            foreach (var node in OnDemandNodes.Values)
            {
                // Nodes whose parent has not arrived yet stay unlinked until a later add brings
                // the parent.
                if (!String.IsNullOrEmpty(node.ParentID))
                {
                    if (OnDemandNodes.ContainsKey(node.ParentID))
                    {
                        var ParentOCTreeNode = OnDemandNodes[node.ParentID];
                        ParentOCTreeNode.Children.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Determines the existence of a node.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool NodeExistis(string id)
        {
            return OnDemandNodes.ContainsKey(id);
        }

        /// <summary>
        /// Ray test against the tree.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="length"></param>
        /// <param name="inter"></param>
        /// <returns></returns>
        public override bool RayTest(Ray ray, float length, out Intersection inter)
        {
            List<OCTreeIntersection> intersection = new List<OCTreeIntersection>();
            // The ray test shares the length-limited search, and the results are sorted so the
            // first entry is taken as the hit.
            GetIntersectingPolygons(ref ray, ref length, ref intersection);

            if (intersection.Count == 0)
            {
                inter = new Intersection();
                return false;
            }
            else
            {
                inter = intersection[0].ToIntersection();
                return true;
            }
        }


        /// <summary>
        /// Returns all recursive nodes without repiting.
        /// </summary>
        /// <returns></returns>
        public List<OCTreeNode> GetRecursiveNodes()
        {
            // The list starts as null so the helper creates it and adds the root as its first
            // entry.
            List<OCTreeNode> nodes = null;
            // Root must be loaded, or the helper dereferences null when reading its children.
            GetRecursiveNodes(Root, ref nodes);

            // The result is ordered by depth, parents before children.
            return nodes.OrderBy(n => n.Depth).ToList();
        }

        /// <summary>
        /// Get all recursive nodes.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public List<OCTreeNode> GetRecursiveNodes(OCTreeNode node, ref List<OCTreeNode> nodes)
        {
            // Check if first child
            if (nodes == null)
                nodes = new List<OCTreeNode>();

            // A node is added only when the list is empty, which is true just for the starting
            // node; children are added by the loop below.
            if (nodes.Count == 0)
                nodes.Add(node);

            // Iterate all children
            for (int i = 0; i < node.Children.Count; i++)
            {
                OCTreeNode child = node.Children[i];
                // Index is overwritten with the position among siblings, which changes the order
                // UpdateOctree later uses.
                child.Index = i;
                nodes.Add(child);
                GetRecursiveNodes(child, ref nodes);
            }

            return nodes;
        }


        /// <summary>
        /// Binary search on the ocreehandled by the root. Check first if the ray intersects the bounding box
        /// Finds the intersecting triangle closest to the origin of the ray.
        /// </summary>
        /// <param name="ray">Ray</param>
        /// <param name="world">World matrix</param>
        /// <param name="intersection">Ouput intersection</param>
        /// <returns>True if the ray hit something</returns>
        public bool GetIntersectingPolygon(Ray ray, Matrix world, out OCTreeIntersection intersection)
        {
            intersection = new OCTreeIntersection();

            // Transform the ray into the local space
            Vector3 worldOrigin = ray.Position;
            Matrix inverted = Matrix.Invert(world);
            // Points take the full inverse transform, while the direction takes only its rotation
            // and scale part.
            ray.Position = Vector3.Transform(ray.Position, inverted);
            ray.Direction = Vector3.TransformNormal(ray.Direction, inverted);
            // Scaling in the world matrix changes the direction's length, so it is normalized
            // again.
            ray.Direction.Normalize();


            // The search runs in the tree's local space; the hit is moved back to world space only
            // if found.
            bool retVal = Root.GetIntersectingPolygon(ref ray, ref intersection);
            if (retVal)
            {
                // Compute world intersection position
                intersection.IntersectionPoint = Vector3.Transform(intersection.IntersectionPoint, world);
                intersection.IntersectionNormal = Vector3.TransformNormal(intersection.IntersectionNormal, world);
                intersection.IntersectionNormal.Normalize();
                intersection.IntersectType = OCTreeIntersectionType.Inside;
                intersection.DistanceSquared = Vector3.DistanceSquared(worldOrigin, intersection.IntersectionPoint);
            }
            return retVal;
        }

        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting triangle closest to the origin of the ray
        /// </summary>
        /// <param name="ray">Ray</param>
        /// <param name="intersection">Ouput intersection</param>
        /// <returns>True if the ray hit something</returns>
        public bool GetIntersectingPolygon(ref Ray ray, out OCTreeIntersection intersection)
        {
            intersection = new OCTreeIntersection();
            return Root.GetIntersectingPolygon(ref ray, ref intersection);
        }

        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting leafs closest to the origin of the ray
        /// </summary>
        /// <param name="bbox">BBox</param>
        /// <param name="intersection">All the leaves that intersect the box</param>
        /// <returns>True if the there are intersecting leaves</returns>
        public bool GetIntersectingNodes(ref BoundingBox bbox, ref List<OCTreeNode> intersection)
        {
            // Every query below needs a loaded Root; calling one before the tree is loaded
            // dereferences null.
            return Root.GetIntersectingNodes(ref bbox, ref intersection);
        }

        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting triangle closest to the origin of the ray
        /// </summary>
        /// <param name="sphere">Bounding sphere</param>
        /// <param name="world">ocTree world matrix</param>
        /// <param name="intersection">Ouput intersection</param>
        /// <returns>True if the ray hit something</returns>
        public bool GetIntersectingNodes(ref BoundingSphere sphere, ref Matrix world, ref List<OCTreeNode> intersection)
        {
            // Transform the sphere into the local space
            Matrix inverted = Matrix.Invert(world);
            // Only the center is moved; the radius stays as given, so a scaling world matrix is
            // not applied to it.
            sphere.Center = Vector3.Transform(sphere.Center, inverted);
            return Root.GetIntersectingNodes(ref sphere, ref intersection);
        }
        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting triangle closest to the origin of the ray
        /// </summary>
        /// <param name="sphere">Bounding sphere</param>
        /// <param name="intersection">Ouput intersection</param>
        /// <returns>True if the ray hit something</returns>
        public bool GetIntersectingNodes(ref BoundingSphere sphere, ref List<OCTreeNode> intersection)
        {
            return Root.GetIntersectingNodes(ref sphere, ref intersection);
        }
        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting leafs closest to the origin of the ray
        /// </summary>
        /// <param name="bounds">BBox</param>
        /// <param name="intersection">All the leaves that intersect the box</param>
        /// <returns>True if the there are intersecting leaves</returns>
        public bool GetAllIntersecting(ref BoundingBox bounds, ref List<OCTreeNode> intersection)
        {
            return Root.GetAllIntersecting(ref bounds, ref intersection);
        }


        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting leafs closest to the position of the sphere
        /// </summary>
        /// <param name="sphere">Sphere</param>
        /// <param name="intersection">All the leaves that intersect the box</param>
        /// <returns>True if the there are intersecting leaves</returns>
        public bool GetAllIntersecting(ref BoundingSphere sphere, ref List<OCTreeNode> intersection)
        {
            return Root.GetAllIntersecting(ref sphere, ref intersection);
        }


        /// <summary>
        /// Binary search on the ocreehandled by the root
        /// Finds the intersecting leafs closest to the origin of the ray
        /// </summary>
        /// <param name="ray">Ray</param>
        /// <param name="intersection">All the leaves that intersect the box</param>
        /// <returns>True if the there are intersecting leaves</returns>
        public bool GetAllIntersecting(ref Ray ray, ref List<OCTreeNode> intersection)
        {
            return Root.GetAllIntersecting(ref ray, ref intersection);
        }

        /// <summary>
        /// Get all intersecting polygons.
        /// </summary>
        /// <param name="sphere"></param>
        /// <param name="velocityNormal"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public bool GetIntersectingPolygons(ref BoundingSphere sphere, ref Vector3 velocityNormal,
            ref List<Intersection> intersection)
        {
            bool retValue = Root.GetIntersectingPolygons(ref sphere, ref velocityNormal, ref intersection);
            if (retValue)
            {
                // Sorting orders results by their comparison, so the first entry is the one
                // callers treat as nearest.
                intersection.Sort();
            }
            return retValue;
        }

        /// <summary>
        /// Get all intersecting polygons.
        /// </summary>
        /// <param name="sphere"></param>
        /// <param name="velocityNormal"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public bool GetIntersectingPolygons(ref BoundingSphere sphere, ref Vector3 velocityNormal,
            ref List<OCTreeIntersection> intersection)
        {
            bool retValue = Root.GetIntersectingPolygons(ref sphere, ref velocityNormal, ref intersection);
            if (retValue)
            {
                intersection.Sort();
            }
            return retValue;
        }


        /// <summary>
        /// Get all intersecting polygons.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="length"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public bool GetIntersectingPolygons(ref Ray ray, ref float length, ref List<OCTreeIntersection> intersection)
        {
            bool retValue = Root.GetIntersectingPolygons(ref ray, ref length, ref intersection);
            if (retValue)
            {
                intersection.Sort();
            }
            return retValue;
        }

        /// <summary>
        /// Get the intersecting loaded polygons.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public bool GetIntersectingPolygons(ref Ray ray, ref List<OCTreeIntersection> intersection)
        {
            // With MaxValue as length the ray is effectively unbounded.
            float length = float.MaxValue;
            bool retValue = Root.GetIntersectingPolygons(ref ray, ref length, ref intersection);
            if (retValue)
            {
                intersection.Sort();
            }
            return retValue;
        }

        /// <summary>
        /// Move a sphere.
        /// </summary>
        /// <param name="sphere"></param>
        /// <param name="sphereVelocity"></param>
        /// <param name="Friction"></param>
        public void MoveSphere(ref BoundingSphere sphere, ref Vector3 sphereVelocity, float Friction)
        {
            List<OCTreeIntersection> sphereColliders = new List<OCTreeIntersection>();
            MoveSphere(ref sphere, ref sphereVelocity, Friction, ref sphereColliders);
        }

        /// <summary>
        /// Move the sphere.
        /// </summary>
        /// <param name="sphere"></param>
        /// <param name="sphereVelocity"></param>
        /// <param name="Friction"></param>
        /// <param name="sphereColliders"></param>
        public void MoveSphere(ref BoundingSphere sphere, ref Vector3 sphereVelocity, float Friction,
            ref List<OCTreeIntersection> sphereColliders)
        {
            Vector3 newSphereVelocity = sphereVelocity;
            // A zero velocity normalizes to NaN components, which then spread through the tests
            // below.
            Vector3 velocityNormal = Vector3.Normalize(newSphereVelocity);
            // The sphere is first tested at its full destination, one velocity step ahead.
            BoundingSphere newBoundingSphere = new BoundingSphere(sphere.Center + newSphereVelocity, sphere.Radius);
            float newSphereVelocityLength = newSphereVelocity.Length();
            // The ray must reach the far side of the sphere at the destination, so its reach is
            // radius plus step length; for radius 1 and speed 0.5, 1.5.
            float velocityRadius = sphere.Radius + newSphereVelocityLength;
            List<OCTreeIntersection> newCollisions = new List<OCTreeIntersection>();
            GetIntersectingPolygons(ref newBoundingSphere, ref velocityNormal, ref newCollisions);
            // The ray sweep runs only when the destination sphere touches nothing, to catch
            // surfaces the step would jump over.
            if (newCollisions.Count == 0)
            {
                Ray collisionRay = new Ray(sphere.Center, velocityNormal);
                GetIntersectingPolygons(ref collisionRay, ref velocityRadius, ref newCollisions);
                for (int i = 0; i < newCollisions.Count; i++)
                {
                    OCTreeIntersection currentCollision = newCollisions[i];
                    // Only hits closer than the sweep reach push the sphere.
                    if (currentCollision.IntersectionDepth < velocityRadius)
                    {
                        // The push equals the step length along the surface normal, which turns a
                        // tunnelling move into a slide along the face.
                        Vector3 offset = currentCollision.IntersectionNormal * newSphereVelocityLength;
                        newBoundingSphere.Center += offset;
                        // Velocity is recomputed from the moved center so friction sees the actual
                        // displacement.
                        newSphereVelocity = newBoundingSphere.Center - sphere.Center;
                        velocityNormal = Vector3.Normalize(newSphereVelocity);
                        // Colliders are kept unique by node and polygon index so friction is not
                        // counted twice for one face.
                        bool alreadyInList = false;
                        for (int j = 0; j < sphereColliders.Count; j++)
                        {
                            OCTreeIntersection item = sphereColliders[j];
                            if (item.Node == currentCollision.Node && item.PolygonIndex == currentCollision.PolygonIndex)
                            {
                                alreadyInList = true;
                                break;
                            }
                        }
                        if (!alreadyInList)
                        {
                            sphereColliders.Add(currentCollision);
                        }
                        // The nearest hit is the surface the step stops at. A ray through an edge
                        // or corner hits every triangle sharing it, and a push for each would
                        // throw the sphere back up.
                        break;
                    }
                }
            }
            // Every found collision is refined against the current sphere; earlier pushes move the
            // sphere, so order matters.
            for (int i = 0; i < newCollisions.Count; i++)
            {
                OCTreeIntersection intersection = newCollisions[i];
                if (intersection.Node.UpdateIntersection(ref intersection, ref newBoundingSphere, ref velocityNormal) && newBoundingSphere.Contains(intersection.IntersectionPoint) != ContainmentType.Disjoint)
                {
                    // The extra 0.001 moves the sphere slightly past the contact so the next frame
                    // does not start touching the same face.
                    Vector3 offset = intersection.IntersectionNormal * (intersection.IntersectionDepth + 0.001f);
                    newBoundingSphere.Center += offset;
                    newSphereVelocity = newBoundingSphere.Center - sphere.Center;
                    velocityNormal = Vector3.Normalize(newSphereVelocity);
                    bool alreadyInList = false;
                    for (int j = 0; j < sphereColliders.Count; j++)
                    {
                        OCTreeIntersection item = sphereColliders[j];
                        if (item.Node == intersection.Node && item.PolygonIndex == intersection.PolygonIndex)
                        {
                            alreadyInList = true;
                            break;
                        }
                    }
                    if (!alreadyInList)
                    {
                        sphereColliders.Add(intersection);
                    }
                }
            }
            // Friction uses all colliders gathered, including ones passed in from earlier calls.
            newSphereVelocity = ApplyFriction(newSphereVelocity, Friction, sphereColliders);
            sphereVelocity = newSphereVelocity;
            // Both the sphere and velocity are written back through the refs only at the end, so
            // the caller sees the final resolved move.
            sphere = newBoundingSphere;
        }

        /// <summary>
        /// Apply friction.
        /// </summary>
        /// <param name="linearVelocity"></param>
        /// <param name="Friction"></param>
        /// <param name="colliders"></param>
        /// <returns></returns>
        public static Vector3 ApplyFriction(Vector3 linearVelocity, float Friction, List<OCTreeIntersection> colliders)
        {
            Vector3 newSphereVelocity = linearVelocity;

            bool hasFriction = false;
            for (int i = 0; i < colliders.Count; i++)
            {
                // A normal within 60 degrees of up (dot above 0.5) counts as ground.
                if (Vector3.Dot(colliders[i].IntersectionNormal, Vector3.Up) > 0.5f)
                {
                    // Only the horizontal parts are damped, so gravity along Y is kept; friction
                    // 0.1 on (10, -5, 0) gives (9, -5, 0).
                    newSphereVelocity -= newSphereVelocity * (Vector3.One - Vector3.Up) * Friction;
                    hasFriction = true;
                    // One ground contact is enough; further colliders do not add friction.
                    break;
                }
            }

            // With no ground contact, half the friction still applies, as a form of air drag.
            if (!hasFriction)
                newSphereVelocity -= newSphereVelocity * (Vector3.One - Vector3.Up) * Friction * 0.5f;
            
            return newSphereVelocity;
        }

        /// <summary>
        /// Cull frustum.
        /// </summary>
        /// <param name="frustum"></param>
        /// <param name="cameraPosition"></param>
        /// <param name="world"></param>
        /// <param name="visibleNodeList"></param>
        /// <returns></returns>
        public bool FrustumCull(BoundingFrustum frustum, Vector3 cameraPosition, ref Matrix world,
            ref List<VisibleOCTreeNode> visibleNodeList)
        {
            return FrustumCull(frustum, cameraPosition, ref world, ref visibleNodeList, false);
        }


        /// <summary>
        /// Cull nodes.
        /// </summary>
        /// <param name="frustum"></param>
        /// <param name="cameraPosition"></param>
        /// <param name="world"></param>
        /// <param name="visibleNodeList"></param>
        /// <param name="cull"></param>
        /// <returns></returns>
        public bool FrustumCull(BoundingFrustum frustum, Vector3 cameraPosition, ref Matrix world,
            ref List<VisibleOCTreeNode> visibleNodeList, bool cull)
        {
            // The world matrix is folded into a new frustum so culling runs in the tree's local
            // space; the caller's frustum object is left as it was.
            frustum = new BoundingFrustum(world*frustum.Matrix);
            return Root.FrustumCull(frustum, ref cameraPosition, ref visibleNodeList, cull);
        }

        /// <summary>
        /// Performs frustum culling, sets IsVisible[x] to False for every
        /// node not within the specified frustum
        /// </summary>
        /// <param name="frustum">BoundingFrustum to use for culling</param>
        /// <param name="cameraPosition">Position relative to the tree to use for sorting</param>
        /// <param name="visibleNodeList">IEnumerable of octree nodes used for sorting nodes</param>
        /// <returns>Value indicating if any nodes were culled or not</returns>
        public bool FrustumCull(BoundingFrustum frustum, Vector3 cameraPosition, ref List<VisibleOCTreeNode> visibleNodeList)
        {
            // This overload always culls, unlike the one above, which defaults to false.
            return Root.FrustumCull(frustum, ref cameraPosition, ref visibleNodeList, true);
        }

    }
}
