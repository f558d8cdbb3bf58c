/*
 * Converts between cartesian grid space, isometric screen space and a server space scaled by
 * mGlobalTileSize. cartToIso sums and differences the axes and squashes the vertical by
 * mViewAngle, the sine of the view angle, and isoToCart reverses that exactly. The server methods
 * rescale by tileSize / mGlobalTileSize before or after those conversions, using two ratios cached
 * in the constructor.
 */
using UnityEngine;

namespace BrataRen.Framework.Math
{
    public class IsoTransform
    {
#region Properties

        public float TileSize {
            get {
                return mTileSize;
            }
        }

        public float GlobalTileSize {
            get {
                return mGlobalTileSize;
            }
        }

        public float ViewAngle {
            get {
                return mViewAngle;
            }
        }
        #endregion Properties

#region Initializers

        public IsoTransform (float tileSize, float viewAngle)
        {
            mTileSize = tileSize;
            // Stores the sine of a viewAngle given in degrees, not the angle itself, so ViewAngle
            // returns 0.5 for 30. A viewAngle of 0 stores 0, and the iso-to-cart divisions then
            // give infinities or NaN.
            mViewAngle = Mathf.Sin(viewAngle * Mathf.Deg2Rad);

            // Both ratios use the value mGlobalTileSize holds when the constructor runs; tileSize
            // 1 and the field's 100 give 0.01. Later changes to the public field do not update
            // them.
            mInverseGlobalTileSizeByTileSize = (1.0f / mGlobalTileSize) * mTileSize;
            mInverseGlobalTileSizeByTileSizeByViewAngle = mInverseGlobalTileSizeByTileSize * mViewAngle;
        }
        #endregion Initializers

        #region Public/Interface Methods

        public Vector2 cartToIso (Vector2 cartCoords)
        {
            float isodx = cartCoords.y + cartCoords.x;
            float isody = (cartCoords.y - cartCoords.x) * mViewAngle;

            return new Vector2(isodx, isody);
        }

        public Vector2 cartToIsoCoords (float xPos, float yPos)
        {
            return new Vector2(yPos + xPos, (yPos - xPos) * mViewAngle);
        }

        public Vector2 isoToCart (Vector2 isoCoords)
        {
            // With mViewAngle 0.5, cart (1,3) maps to iso (4,1), and here cartY = (4 + 1/0.5)/2 =
            // 3, then cartX = 4 - 3 = 1.
            float cartY = (isoCoords.x + isoCoords.y / mViewAngle) / 2;
            float cartX = isoCoords.x - cartY;

            return new Vector2(cartX, cartY);
        }

        public Vector2 isoToCartCoords (float xPos, float yPos)
        {
            float cartY = (xPos + yPos / mViewAngle) / 2;
            float cartX = xPos - cartY;

            return new Vector2(cartX, cartY);
        }

        public void isoToCartCoords (float xPos, float yPos, out Vector2 ret)
        {
            ret.y = (xPos + yPos / mViewAngle) / 2;
            ret.x = xPos - ret.y;
        }

        public Vector2 getCartesianGridCoordinatesAt (Vector2 mouseClick, bool cellLock = true)
        {
            // With mViewAngle 0.5 and tileSize 1, click (4,1) gives cartY = 2 + 0.5 = 2.5 and
            // cartX = 2 - 0.5 = 1.5, so cellLock floors to cell (1,2); Floor sends negative values
            // to the lower cell.
            float half_isoVertical = mouseClick.x / 2.0f;
            float half_isoHorizontal = mouseClick.y * mViewAngle;

            float cartY = half_isoVertical + half_isoHorizontal;
            float cartX = half_isoVertical - half_isoHorizontal;
            if (cellLock)
            {
                return new Vector2(Mathf.Floor(cartX / mTileSize), Mathf.Floor(cartY / mTileSize));
            }
            else
            {
                return new Vector2(cartX / mTileSize, cartY / mTileSize);
            }
        }

        public Vector2 cartGridToIsoCellCenter (Vector2 cartCoords, float xScale = 1.0f, float yScale = 1.0f)
        {
            // Adds half a scaled cell before converting: cell (2,3) with tileSize 1 and scales 1
            // becomes (2.5,3.5) and then iso (6, mViewAngle).
            return cartToIso(new Vector2((cartCoords.x + 0.5f * xScale) * mTileSize
                                         , (cartCoords.y + 0.5f * yScale) * mTileSize));
        }

        public Vector2 getIsoOffsetFromSize (Vector2 size)
        {
            // A 1x1 size gives a zero offset; size (3,1) with tileSize 1 gives cart (1,0) and iso
            // (1, -mViewAngle).
            return cartToIso(new Vector2(0.5f * (size.x - 1) * mTileSize
                                         , 0.5f * (size.y - 1) * mTileSize));
        }

        public float serverToIsoLength (float isodx, float isody, float serverLen)
        {
            // Scales serverLen by a factor that depends on the direction (isodx, isody). With
            // tileSize 1, global 100 and mViewAngle 0.5, direction (1,0) gives about 0.01414 per
            // unit and (0,1) about 0.00707. A zero direction divides by zero.
            float invGts_tSize_sq = mInverseGlobalTileSizeByTileSize * Mathf.Sqrt(2);
            float invGts_tSize_va_sq = mInverseGlobalTileSizeByTileSizeByViewAngle * Mathf.Sqrt(2);

            return invGts_tSize_sq * invGts_tSize_va_sq / Mathf.Sqrt(invGts_tSize_va_sq * isodx * (invGts_tSize_va_sq * isodx) 
                                    + invGts_tSize_sq * isody * (invGts_tSize_sq * isody)) * serverLen;
        }

        public Vector2 serverToIsoCoords (float x, float y)
        {
            return cartToIsoCoords(x / mGlobalTileSize * mTileSize, y / mGlobalTileSize * mTileSize);
        }

        public void serverToIsoCoords (float x, float y, out Vector2 ret)
        {
            ret.x = (x + y) * mInverseGlobalTileSizeByTileSize;
            ret.y = (y - x) * mInverseGlobalTileSizeByTileSizeByViewAngle;
        }

        public Vector2 scaledCoord (float x, float y)
        {
            return new Vector2(x / mGlobalTileSize * mTileSize, y / mGlobalTileSize * mTileSize);
        }

        public Vector2 isoToServerCoords (float x, float y)
        {
            Vector2 coords = isoToCartCoords(x, y);
            coords.x = coords.x / mTileSize * mGlobalTileSize;
            coords.y = coords.y / mTileSize * (mGlobalTileSize);
            return coords;
        }

        public void isoToServerCoord (float x, float y, out Vector2 ret)
        {
            isoToCartCoords(x, y, out ret);
            ret.x = ret.x / mTileSize * mGlobalTileSize;
            ret.y = ret.y / mTileSize * mGlobalTileSize;
        }

        public Matrix4x4 getIsoMatrix ()
        {
            return Matrix4x4.Scale(new Vector3(1.0f * (SQRT2 * (mTileSize / mGlobalTileSize)), 
                    mViewAngle * SQRT2 * (mTileSize / mGlobalTileSize), 1));
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private float mInverseGlobalTileSizeByTileSize;
        private float mInverseGlobalTileSizeByTileSizeByViewAngle;

        private const float SQRT2 = 1.4142135f;

        private float mTileSize = 1.0f;
        private float mViewAngle = 1.0f;

        public float mGlobalTileSize = 100;
        #endregion Private/Internal Methods
    }
}
