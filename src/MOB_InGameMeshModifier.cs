/*
 * Applies a per-object scale, colour tint and UV scale and offset to the mesh of a MeshFilter on
 * the same object. Each value is always computed from copies of the original vertex, colour and UV
 * arrays taken in Awake, so repeated changes do not compound. Every LateUpdate compares the public
 * fields with the last applied values and rewrites only what differs, while the Set methods assign
 * and apply at once. With no MeshFilter the mesh stays null and every method returns early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("MOB/InGame/MeshModifier")]
public class MOB_InGameMeshModifier : MonoBehaviour
{
    public Vector3 m_scale = Vector3.one;
    public Color m_color = Color.white;
    public Vector2 m_uvOffset = Vector2.zero;
    public Vector2 m_uvScale = Vector2.one;

    private Vector3 m_cacheScale = Vector3.one;
    private Color m_cacheColor = Color.white;
    private Vector2 m_cacheUvOffset = Vector2.zero;
    private Vector2 m_cacheUvScale = Vector2.one;

    private Vector3[] m_originalVertices;
    private Color[] m_originalColors;
    private Vector2[] m_originalUvs;
    
    private Mesh m_mesh;

    private void Awake()
    {
        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            // MeshFilter.mesh gives this object its own mesh instance, so the edits below do not
            // reach other objects sharing the asset.
            m_mesh = meshFilter.mesh;
            
            // 頂点情報をコピーする
            m_originalVertices = new Vector3[m_mesh.vertices.Length];
            m_mesh.vertices.CopyTo(m_originalVertices, 0);
            
            // 色情報をコピーする
            if (m_mesh.colors.Length <= 0)
            {
                // 色情報がない場合は白色で設定する
                Color[] colorArray = new Color[m_mesh.vertices.Length];
                for (int i = 0; i < colorArray.Length; ++i)
                {
                    colorArray[i] = Color.white;
                }
                // A mesh with no vertex colours gets white ones, so tinting by multiplication has
                // a base to work from.
                m_mesh.colors = colorArray;
            }
            m_originalColors = new Color[m_mesh.colors.Length];
            m_mesh.colors.CopyTo(m_originalColors, 0);
            
            // uv情報をコピーする
            m_originalUvs = new Vector2[m_mesh.uv.Length];
            m_mesh.uv.CopyTo(m_originalUvs, 0);
        }
    }
    
    private void LateUpdate()
    {
        if (this.m_mesh == null)
        {
            return;
        }
        
        this.UpdateScale();
        this.UpdateColor();
        this.UpdateUVOffsetScale();
    }

    /// <summary>
    /// 頂点の大きさを変更する
    /// </summary>
    /// <param name="a_scale">頂点の大きさ</param>
    public void SetScale(Vector3 a_scale)
    {
        if (this.m_mesh == null)
        {
            return;
        }

        m_scale = a_scale;
        this.UpdateScale();
    }

    public void SetColor(Color a_color)
    {
        if (this.m_mesh == null)
        {
            return;
        }

        m_color = a_color;
        this.UpdateColor();
    }

    public void SetUVOffsetScale(Vector2 a_uvOffset, Vector2 a_uvScale)
    {
        if (this.m_mesh == null)
        {
            return;
        }

        m_uvOffset = a_uvOffset;
        m_uvScale = a_uvScale;
        this.UpdateUVOffsetScale();
    }
    
    /// <summary>
    /// 頂点の大きさを更新する
    /// </summary>
    private void UpdateScale()
    {
        if (m_cacheScale != m_scale)
        {
            var vertices = this.m_mesh.vertices;
            for (int i = 0; i < vertices.Length; ++i)
            {
                // Each axis multiplies the original vertex; (1, 2, 0) with scale (2, 2, 1) becomes
                // (2, 4, 0).
                vertices[i].x = this.m_originalVertices[i].x * m_scale.x;
                vertices[i].y = this.m_originalVertices[i].y * m_scale.y;
                vertices[i].z = this.m_originalVertices[i].z * m_scale.z;
            }
            m_mesh.vertices = vertices;

            m_cacheScale = m_scale;
        }
    }

    private void UpdateColor()
    {
        if (m_cacheColor != m_color)
        {
            var colors = this.m_mesh.colors;
            for (int i = 0; i < colors.Length; ++i)
            {
                // Colours multiply component-wise, so white tinted by (1, 0, 0, 0.5) becomes
                // half-transparent red.
                colors[i] = this.m_originalColors[i] * m_color;
            }
            m_mesh.colors = colors;
            
            m_cacheColor = m_color;
        }
    }

    private void UpdateUVOffsetScale()
    {
        if (m_cacheUvScale != m_uvScale || m_cacheUvOffset != m_uvOffset)
        {
            Vector2[] uvs = this.m_mesh.uv;
            for (int i = 0; i < uvs.Length; ++i)
            {
                Vector2 newUv = this.m_originalUvs[i];
                newUv.x *= this.m_uvScale.x;
                newUv.y *= this.m_uvScale.y;
                // UVs are scaled before the offset is added; (0.5, 1) with scale (2, 1) and offset
                // (0.1, 0) becomes (1.1, 1).
                newUv = newUv + m_uvOffset;
                uvs[i] = newUv;
            }
            this.m_mesh.uv = uvs;
            
            this.m_cacheUvScale = m_uvScale;
            this.m_cacheUvOffset = m_uvOffset;
        }
    }
}
