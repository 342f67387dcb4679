/*
 * Helpers that build XNA transformation matrices: rotating a point about a pivot, look-at and
 * direction bases, and world matrices composed from scale, rotation and translation. The helpers
 * are independent and share no state; the Vector3 rotation overloads map Y to yaw, X to pitch and
 * Z to roll.
 */
using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class MatrixUtil
    {
        /// <summary>
        /// Subtracts the pivot, rotates the offset about the axis, then adds the pivot back, so the
        /// pivot itself stays fixed.
        /// </summary>
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 originPoint, Vector3 rotationAxis, float radiansToRotate)
        {
            Vector3 direction = point - originPoint;
            Vector3 rotatedPoint = Vector3.Transform(direction, Matrix.CreateFromAxisAngle(rotationAxis, radiansToRotate));
            rotatedPoint += originPoint;
            return rotatedPoint;
        }

        /// <summary>
        /// The forward direction must not be parallel to Vector3.Up, because the cross product
        /// would then be zero and the normalized Right and Up would not be defined.
        /// </summary>
        public static Matrix LookAt(Vector3 position, Vector3 lookat)
        {
            var matrix = Matrix.Identity;

            matrix.Forward = Vector3.Normalize(lookat - position);
            matrix.Right = Vector3.Normalize(Vector3.Cross(matrix.Forward, Vector3.Up));
            matrix.Up = Vector3.Normalize(Vector3.Cross(matrix.Right, matrix.Forward));
            matrix.Translation = position;

            return matrix;
        }

        /// <summary>
        /// Up is stored exactly as given, so the basis is orthonormal only when up is unit length
        /// and perpendicular to the view direction.
        /// </summary>
        public static Matrix LookAt(Vector3 position, Vector3 lookat, Vector3 up)
        {
            var matrix = Matrix.Identity;

            matrix.Forward = Vector3.Normalize(lookat - position);
            matrix.Right = Vector3.Normalize(Vector3.Cross(matrix.Forward, up));
            matrix.Up = up;
            matrix.Translation = position;

            return matrix;
        }

        /// <summary>
        /// Builds the same basis as the first LookAt but leaves Translation at zero, giving an
        /// orientation only.
        /// </summary>
        public static Matrix DirectionMatrix(Vector3 direction)
        {
            var matrix = Matrix.Identity;

            matrix.Forward = Vector3.Normalize(direction);
            matrix.Right = Vector3.Normalize(Vector3.Cross(matrix.Forward, Vector3.Up));
            matrix.Up = Vector3.Normalize(Vector3.Cross(matrix.Right, matrix.Forward));

            return matrix;
        }

        public static Matrix CreateRotationMatrix(Vector3 rotation)
        {
            return Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
        }

        /// <summary>
        /// XNA multiplies row vectors, so a vertex is scaled first, then rotated, then translated.
        /// </summary>
        public static Matrix CreateWorldMatrix(Matrix scale, Matrix rotation, Matrix trans)
        {
            return scale * rotation * trans;
        }

        public static Matrix CreateWorldMatrix(Vector3 scale, Vector3 rotation, Vector3 trans)
        {
            return Matrix.CreateScale(scale) * CreateRotationMatrix(rotation) * Matrix.CreateTranslation(trans);
        }

        public static Matrix DegreesVectorToMatrix(Vector3 rotationInDegrees)
        {
            return Matrix.CreateFromYawPitchRoll(
                MathHelper.ToRadians(rotationInDegrees.Y), 
                MathHelper.ToRadians(rotationInDegrees.X), 
                MathHelper.ToRadians(rotationInDegrees.Z));
        }

        /// <summary>
        /// Applies X, then Y, then Z rotations, which is not the order CreateFromYawPitchRoll uses,
        /// so the two rotation helpers can give different results for the same vector.
        /// </summary>
        public static Matrix CreateRotation(Vector3 rotation)
        {
            return Matrix.CreateRotationX(rotation.X)
                * Matrix.CreateRotationY(rotation.Y)
                * Matrix.CreateRotationZ(rotation.Z);
        }
    }
}
