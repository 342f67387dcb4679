/*
 * Draws a flat walkable grid as one colored quad per cell of the byte matrix Matriz, where each
 * byte holds a NodeTypeEnum value that picks the cell's color. SetupVertices turns Matriz into six
 * vertices per cell and a vertex buffer, and when the size has changed it also records each cell's
 * world-space center in positionsByPoint. SetupIndices then builds a matching sequential index
 * buffer, so it must run after vertices exist. In edit mode, Update maps a left click to a cell
 * through GetPointFromMouse, writes Wall or Free into it and rebuilds the vertices.
 * GetPointFromPosition maps a world point back to a cell, while SetHeightFromOCTree and
 * GetHeightMap cast rays down onto an OCTree to drop cell centers onto geometry.
 */
namespace Nucleus.AI.AStar
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Nucleus.Physics3D;

    /// <summary>
    /// Starts hidden, because the constructor sets Visible to false, so Draw does nothing until a
    /// caller shows it.
    /// </summary>
    public class PathfindingGrid : BaseControl
    {
        public Vector3 position = Vector3.Zero;

        /// <summary>
        /// vertexBuffer and indexBuffer are rebuilt from vertices and indices; vertices holds six
        /// entries per cell in x-major order, so cell (x, y) starts at index (x * size.Y + y) * 6.
        /// </summary>
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        VertexPositionColor[] vertices;
        short[] indices;
        bool editModeEnabled;

        public Vector2 cellSize;
        public Point size;
        private Vector3 rotation = Vector3.Zero;
        public float scale;

        Matrix rotationMatrix;
        OCTree octree = new OCTree();
        BasicEffect effect;
        private Dictionary<Vector2, Point> pointsByPosition;
        /// <summary>
        /// World-space center of each cell, indexed [x, y] like Matriz; the Y values can later be
        /// replaced by surface heights.
        /// </summary>
        private Vector3[,] positionsByPoint;

        /// <summary>
        /// Eight (dx, dy) neighbour offsets: the four orthogonal steps first, then the four
        /// diagonals.
        /// </summary>
        readonly sbyte[,] directions = new sbyte[,] {
            {0, -1},
            {1, 0},
            {0, 1},
            {-1, 0},
            {1, -1},
            {1, 1},
            {-1, 1},
            {-1, -1}
        };

        /// <summary>
        /// The octree argument replaces the empty default only when it is non-null. Matriz starts
        /// zeroed, and LoadContent runs last because it needs Matriz and cellSize and builds the
        /// buffers on Core.Instance.GraphicsDevice. Example: size (10, 20) and colSize (100, 100)
        /// give cellSize (10, 5).
        /// </summary>
        public PathfindingGrid(Point size, Vector2 colSize, float scale, Vector3 pos, Vector3 rot, OCTree octree)
        {
            if (octree != null)
                this.octree = octree;

            this.Matriz = new byte[size.X, size.Y];
            this.size = size;
            // colSize is the whole grid's size, shared out over the cells on each axis.
            this.cellSize = new Vector2(colSize.X / size.X, colSize.Y / size.Y);
            this.position = pos;
            this.rotation = rot;
            this.scale = scale;

            this.EditorNodeSelectedType = NodeTypeEnum.Wall;

            this.PointsByPosition = new Dictionary<Vector2, Point>();
            this.Visible = false;
            LoadContent();
        }

        /// <summary>
        /// Cell size in world units. Rotation is not included; for example, cellSize (10, 5) with
        /// scale 2 gives (20, 10).
        /// </summary>
        public Vector2 CellSizeReal
        {
            get { return cellSize * scale; }
        }

        public Dictionary<Vector2, Point> PointsByPosition
        {
            get { return pointsByPosition; }
            set { pointsByPosition = value; }
        }

        public byte[,] Matriz { get; set; }

        public byte[,] OldMatriz { get; set; }

        public Vector3 Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Reading before any build calls BindChanges, which also rebuilds both GPU buffers.
        /// </summary>
        public Vector3[,] PositionsByPoint
        {
            get
            {
                if (positionsByPoint == null)
                    BindChanges();
                return positionsByPoint;
            }

            set { positionsByPoint = value; }
        }

        public Matrix World
        {
            get
            {
                // The rotation is rebuilt on every read. It is applied before the translation, so
                // the grid turns about position.
                rotationMatrix = Matrix.CreateRotationX(Rotation.X) *
                        Matrix.CreateRotationY(Rotation.Y) *
                        Matrix.CreateRotationZ(Rotation.Z);

                // Scale is applied first, then the rotation, then the translation.
                return Matrix.CreateScale(scale) * rotationMatrix * Matrix.CreateTranslation(position);
            }
        }

        /// <summary>
        /// Enables editing the grid using keyboard and mouse
        /// </summary>
        public bool EditModeEnabled
        {
            get { return editModeEnabled; }
            set { editModeEnabled = value; }
        }

        /// <summary>
        /// Current Node selected
        /// </summary>
        public NodeTypeEnum EditorNodeSelectedType { get; set; }

        /// <summary>
        /// Works only in edit mode: key 1 selects Wall and key 2 selects Free. The button is read
        /// as held, not as newly clicked, so dragging paints every cell under the cursor, one per
        /// frame, and each write rebuilds the whole vertex buffer.
        /// </summary>
        public override void Update()
        {
            base.Update();

            var keysPressed = Keyboard.GetState();

            if (this.EditModeEnabled)
            {
                KeyboardState keyboardState = Keyboard.GetState();
                if (keyboardState.IsKeyDown(Keys.D1))
                    this.EditorNodeSelectedType = NodeTypeEnum.Wall;

                if (Keyboard.GetState().IsKeyDown(Keys.D2))
                    this.EditorNodeSelectedType = NodeTypeEnum.Free;

                if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    // If the mouse ray misses every cell, (-1, -1) comes back and nothing is
                    // edited.
                    Point p = this.GetPointFromMouse();
                    if (p.X < 0)
                        return;

                    switch (this.EditorNodeSelectedType)
                    {
                        case NodeTypeEnum.Free:
                            this.Matriz[p.X, p.Y] = Convert.ToByte(NodeTypeEnum.Free);
                            break;

                        case NodeTypeEnum.Wall:
                            this.Matriz[p.X, p.Y] = Convert.ToByte(NodeTypeEnum.Wall);
                            break;
                    }

                    // The cell count is unchanged, so the existing index buffer still fits and
                    // positionsByPoint keeps its values, including any heights.
                    this.SetupVertices();
                }
            }
        }

        /// <summary>
        /// Replaces PointsByPosition with an empty dictionary and rebuilds both buffers;
        /// positionsByPoint is recreated only if its length differs from Matriz.
        /// </summary>
        public void BindChanges()
        {
            this.PointsByPosition = new Dictionary<Vector2, Point>();
            this.SetupVertices();
            this.SetupIndices();
        }

        /// <summary>
        /// Swaps in a new zeroed matrix of the given size, so no cell values carry over. Nothing is
        /// redrawn until BindChanges or SetupVertices runs.
        /// </summary>
        public void UpdateMatriz(int width, int height)
        {
            var m = this.Matriz;
            this.Matriz = new byte[width, height];
        }

        public override void LoadContent()
        {
            base.LoadContent();
            this.SetupVertices();
            this.SetupIndices();
        }

        /// <summary>
        /// Builds two triangles on the local y = 0 plane from pos.X and pos.Z only. X is negated,
        /// so the grid grows toward negative X. Example: pos (2, 0, 3) with cellSize (10, 5) spans
        /// X from -30 to -20 and Z from 15 to 20, and vertex 2, at (-30, 0, 15), is the minimum
        /// corner.
        /// </summary>
        public VertexPositionColor[] QuadBuild(Vector3 pos, Vector2 cellSize, Color color)
        {
            return new VertexPositionColor[]
            {
                new VertexPositionColor { Position = new Vector3(-pos.X * cellSize.X, 0, (pos.Z + 1) * cellSize.Y), Color = color },
			    new VertexPositionColor { Position = new Vector3(-pos.X * cellSize.X, 0, pos.Z * cellSize.Y), Color = color},   
			    new VertexPositionColor { Position = new Vector3(-(pos.X + 1) * cellSize.X, 0, pos.Z * cellSize.Y), Color = color},
                new VertexPositionColor { Position = new Vector3(-pos.X * cellSize.X, 0, (pos.Z + 1) * cellSize.Y), Color = color},
			    new VertexPositionColor { Position = new Vector3(-(pos.X + 1) * cellSize.X, 0, pos.Z * cellSize.Y), Color = color},
			    new VertexPositionColor { Position = new Vector3(-(pos.X + 1) * cellSize.X, 0, (pos.Z + 1) * cellSize.Y), Color = color}
			};
        }

        /// <summary>
        /// The effect is created once, on the first call. Free cells and any unrecognised byte fall
        /// back to White, which is then replaced by the checkerboard shade; Wall is gray, Track is
        /// green and TrackCheckin is light green.
        /// </summary>
        public void SetupVertices()
        {
            if (this.effect == null)
            {
                this.effect = new BasicEffect(Core.Instance.GraphicsDevice);
                this.effect.VertexColorEnabled = true;
            }

            if (Matriz != null)
            {
                this.vertices = new VertexPositionColor[Matriz.Length * 6];

                int i = 0;
                var colorNoWall = Color.LightGray;

                // Centers are computed only when the array is missing or holds a different number
                // of cells, using the World at that moment. Later edits therefore leave existing
                // centers, and heights already set on them, in place.
                bool createPositions = this.positionsByPoint == null || this.positionsByPoint.Length != Matriz.Length;
                if (createPositions)
                {
                    this.positionsByPoint = new Vector3[Matriz.GetUpperBound(0) + 1, Matriz.GetUpperBound(1) + 1];
                }

                for (int x = 0; x <= Matriz.GetUpperBound(0); x++)
                {
                    for (int y = 0; y <= Matriz.GetUpperBound(1); y++)
                    {
                        var e = Matriz[x, y];

                        var color = Color.White;
                        if (e == Convert.ToInt16(NodeTypeEnum.Free))
                            color = Color.White;
                        else if (e == Convert.ToInt16(NodeTypeEnum.Wall))
                            color = Color.Gray;
                        else if (e == Convert.ToInt16(NodeTypeEnum.Track))
                            color = Color.Green;
                        else if (e == Convert.ToInt16(NodeTypeEnum.TrackCheckin))
                            color = Color.LightGreen;

                        // Cells with an even x + y get LightCyan and the others get LightGray,
                        // which gives the checkerboard.
                        colorNoWall = ((x + y) % 2 == 0) ? Color.LightCyan : Color.LightGray;
                        var q = this.QuadBuild(new Vector3(x, 0, y), cellSize, color == Color.White ? colorNoWall : color);
                        // The two shared corners each appear twice, so the mean of the six
                        // vertices is the exact center. Cell (2, 3) with cellSize (10, 5) averages
                        // to local (-25, 0, 17.5) before World is applied.
                        var position = Vector3.Transform(new Vector3(q.Average(a => a.Position.X), q.Average(a => a.Position.Y), q.Average(a => a.Position.Z)), this.World);

                        if (createPositions)
                        {
                            positionsByPoint[x, y] = position;
                        }

                        foreach (var s in q)
                        {
                            this.vertices[i++] = s;
                        }
                    }
                }

                // A new buffer is created on every call. The vertices array is kept because Draw
                // uses its length, and OldMatriz receives the same array reference, not a copy.
                this.vertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, VertexPositionColor.VertexDeclaration, this.vertices.Length, BufferUsage.WriteOnly);
                this.vertexBuffer.SetData(this.vertices);
                this.OldMatriz = this.Matriz;
            }
        }

        /// <summary>
        /// Each index equals its vertex number, since the vertices are already laid out as
        /// triangles. The indices are 16-bit, so the cast is exact only up to 32767 vertices, which
        /// is 5461 cells.
        /// </summary>
        public void SetupIndices()
        {
            if (vertices != null)
            {
                this.indices = new short[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    indices[i] = (short)i;
                }

                this.indexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, this.indices.Length, BufferUsage.WriteOnly);
                this.indexBuffer.SetData(this.indices);
            }
        }

        public Point GetPointFromMouse()
        {
            var ms = Mouse.GetState();
            // Cells are tested in local space: q[2] is the quad's minimum corner, so the box spans
            // one cell. The first hit in x-then-y order wins; a miss gives (-1, -1).
            var ray = ms.GetRay(this.World);

            for (int x = 0; x <= Matriz.GetUpperBound(0); x++)
            {
                for (int y = 0; y <= Matriz.GetUpperBound(1); y++)
                {
                    var q = this.QuadBuild(new Vector3(x, 0, y), cellSize, Color.White);
                    var vert = q[2].Position;

                    // The box has no thickness in Y, so it covers exactly the quad's footprint.
                    var bb = new BoundingBox(vert, vert + new Vector3(cellSize.X, 0, cellSize.Y));

                    if (bb.Intersects(ray).HasValue)
                    {
                        return new Point(x, y);
                    }
                }
            }

            return new Point(-1, -1);
        }

        /// <summary>
        /// Uses the offset from the grid origin, divided by the real cell size, with the absolute
        /// value taken and then truncated; rotation is ignored. Example: position (0, 0, 0), objPos
        /// (-25, 3, 12) and CellSizeReal (10, 5) give result (25, -3, -12) and point (2, 2).
        /// </summary>
        public Node GetPointFromPosition(Vector3 objPos, bool useCurrentPosition)
        {
            if (this.positionsByPoint == null)
            {
                this.BindChanges();
            }
            var result = position - objPos;
            var point = new Point((int)Math.Abs(result.X / CellSizeReal.X), (int)Math.Abs(result.Z / CellSizeReal.Y));
            // The index is clamped to the upper bound for t, while Point still carries the
            // unclamped value.
            var t = positionsByPoint[Math.Min(point.X, positionsByPoint.GetUpperBound(0)), Math.Min(point.Y, positionsByPoint.GetUpperBound(1))];

            // objPos is a local copy, so only the returned Node carries the cell's height.
            objPos.Y = t.Y;

            return new Node()
            {
                Point = point,
                Position = useCurrentPosition ? objPos : t
            };
        }

        /// <summary>
        /// Casts the ray downward from the given point, so it must start above the surface; the
        /// point is returned unchanged when the octree is not loaded or nothing is hit.
        /// </summary>
        public Vector3 UpdateHeightPosition(Vector3 position)
        {
            if (octree.IsLoaded)
                GetHeightMap(octree, ref position);
            return position;
        }

        /// <summary>
        /// Reads the field directly with no range check, so a point outside the grid throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Vector3 GetPositionFromPoint(Point point)
        {
            return positionsByPoint[point.X, point.Y];
        }

        /// <summary>
        /// Culling is off, so quads show from both sides whatever their winding. Two triangles are
        /// drawn per cell, and the local-space vertices are placed by effect.World.
        /// </summary>
        public override void Draw()
        {
            if (Matriz == null)
                this.BindChanges();

            if (this.Visible)
            {
                ICamera3D camera = Core.Instance.CameraManager.Camera3D;
                Core.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                effect.World = World;
                effect.View = camera.View;
                effect.Projection = camera.Projection;


                foreach (var pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Core.Instance.GraphicsDevice.SetVertexBuffer(vertexBuffer);
                    Core.Instance.GraphicsDevice.Indices = indexBuffer;
                    Core.Instance.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.Length, 0, Matriz.Length * 2);
                }
            }
        }

        /// <summary>
        /// Each ray starts 100000 units above the cell center. On a hit, only that center's Y
        /// changes; the drawn quads stay flat. The octree argument is used here, not the field.
        /// </summary>
        public void SetHeightFromOCTree(OCTree octree, float ground, float maxHeight)
        {
            if (octree != null)
            {
                for (int x = 0; x <= this.PositionsByPoint.GetUpperBound(0); x++)
                {
                    for (int y = 0; y <= this.PositionsByPoint.GetUpperBound(1); y++)
                    {
                        var value = this.PositionsByPoint[x, y];
                        value += Vector3.Up * 100000;

                        var hit = GetHeightMap(octree, ref value);

                        if (hit.DistanceSquared > 0)
                        {
                            this.PositionsByPoint[x, y] = value;

                            if (MathUtil.Angle(new Vector2(value.Y, value.Y), new Vector2(ground, ground)) > 90)
                                this.Matriz[x, y] = Convert.ToByte(NodeTypeEnum.Wall);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A positive DistanceSquared counts as a hit and replaces only position.Y; the
        /// intersection is returned so callers can run the same test.
        /// </summary>
        public static OCTreeIntersection GetHeightMap(OCTree octree, ref Vector3 position)
        {
            var ray = new Ray(position, Vector3.Down);

            OCTreeIntersection intersection;
            octree.GetIntersectingPolygon(ref ray, out intersection);

            if (intersection.DistanceSquared > 0)
            {
                position.Y = intersection.IntersectionPoint.Y;
            }
            return intersection;
        }

        /// <summary>
        /// Pairs a distance with the grid point it was measured for.
        /// </summary>
        private class DistanceResult
        {
            public float Distance { get; set; }

            public Point Point { get; set; }
        }
    }
}
