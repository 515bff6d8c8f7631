/*
 * Helpers for drawing in Unity's immediate-mode GUI. DrawProgressBar paints a blank texture in the
 * background colour and then the foreground colour. The Draw overloads prepare a material and emit
 * one textured quad through GL, and DrawLine emits segments with the vertex-colour material.
 * Materials are built on first use from ShaderLab source and cached in static fields; the private
 * one is shared by the shader-based Draw overloads, which overwrite its shader and texture on each
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GUIUtils {
  public enum Direction {
    Horizontal, Vertical
  }

  public static void DrawProgressBar(Rect r, float progress, Color foreground, Color background, Direction direction = Direction.Horizontal) {
    Color prevColor = GUI.color;
    // Each colour's alpha is multiplied by the incoming GUI.color alpha, so a faded GUI fades the
    // bar too; GUI.color is restored at the end.
    GUI.color = new Color(background.r, background.g, background.b, prevColor.a * background.a);
    GUI.DrawTexture(r, Sticky.Utils.Imaging.blankTexture);
    GUI.color = new Color(foreground.r, foreground.g, foreground.b, prevColor.a * foreground.a);
    if (direction == Direction.Horizontal) {
      GUI.DrawTexture(new Rect(r.x, r.y, r.width * Mathf.Clamp01(progress), r.height), Sticky.Utils.Imaging.blankTexture);
    }
    else {
      float height = r.height;
      // Vertical bars grow upward from the bottom edge: height 100 and progress 0.25 give filled
      // 25, drawn from r.y + 75.
      float filled = r.height * Mathf.Clamp01(progress);
      GUI.DrawTexture(new Rect(r.x, r.y + height - filled, r.width, filled), Sticky.Utils.Imaging.blankTexture);
    }
    GUI.color = prevColor;
  }

  /// <summary>
  /// Placeholder material whose shader is replaced by the shader-based Draw overloads, so its
  /// shader and _MainTex persist between calls.
  /// </summary>
  static Material _mat;
  static Material mat {
    get {
      if (_mat == null) {
        _mat = new Material(@"Shader ""Hidden/P""{Subshader{Pass{}}}");
      }
      return _mat;
    }
  }

  /// <summary>
  /// Binds per-vertex position and colour with alpha blending; DrawLine uses it so the GL.Color
  /// tint shows on the lines.
  /// </summary>
  static Material _vertexColorMat;
  public static Material vertexColorMat {
    get {
      if (_vertexColorMat == null) {
        _vertexColorMat = new Material(
@"
Shader ""Hidden/GUIVTX"" 
{
	SubShader 
	{ 
		BindChannels 
		{
		   Bind ""Vertex"", vertex
		   Bind ""Color"", color
		} 
		Blend SrcAlpha OneMinusSrcAlpha
		Pass
		{
			SetTexture [_] { combine primary }
		}
	}
}");
      }
      return _vertexColorMat;
    }
  }

  static Material _normalMat;
  public static Material normalMat {
    get {
      if (_normalMat == null) {
        _normalMat = new Material(
@"
Shader ""Hidden/GUI"" 
{
	Properties { _MainTex (""Tex"",	2D)	= ""white""	{} }
	SubShader 
	{ 
		Blend SrcAlpha OneMinusSrcAlpha
		Pass
		{
			SetTexture [_MainTex] { combine texture }
		}
	}
}");
      }
      return _normalMat;
    }
  }

  static Material _hoverMat;
  public static Material hoverMat {
    get {
      if (_hoverMat == null) {
        _hoverMat = new Material(
@"
Shader ""Hidden/Hover"" 
{
	Properties { _MainTex (""Tex"",	2D)	= ""white""	{} }
	SubShader 
	{ 
		Blend SrcAlpha OneMinusSrcAlpha
		Pass
		{
			SetTexture [_MainTex] { combine texture DOUBLE }
		}
	}
}");
      }
      return _hoverMat;
    }
  }

  public static void Draw(Rect rect, Material mat) {
    Draw(rect, new Vector2(rect.width, rect.height), mat);
  }
  public static void Draw(Rect rect, Vector2 uvSize, Material mat) {
    // Draws only on Repaint events; every other OnGUI event returns without emitting geometry.
    if (Event.current.type != EventType.Repaint) {
      return;
    }
    // UV extent is rect size divided by uvSize: equal sizes give 0 to 1, while a 200-wide rect
    // with uvSize.x of 100 gives u up to 2.
    float uvW = rect.width / uvSize.x;
    float uvH = rect.height / uvSize.y;

    mat.SetPass(0);
    GL.Begin(GL.QUADS);
    GL.Color(GUI.color);
    // GUI y grows downward, so the top edge takes v = uvH and the bottom edge takes v = 0, which
    // keeps the texture upright.
    GL.TexCoord3(0, uvH, 0);
    GL.Vertex3(rect.x, rect.y, 0);
    GL.TexCoord3(uvW, uvH, 0);
    GL.Vertex3(rect.x + rect.width, rect.y, 0);
    GL.TexCoord3(uvW, 0, 0);
    GL.Vertex3(rect.x + rect.width, rect.y + rect.height, 0);
    GL.TexCoord3(0, 0, 0);
    GL.Vertex3(rect.x, rect.y + rect.height, 0);
    GL.End();
  }
  public static void Draw(Rect rect, Texture tex, Shader shader) {
    Draw(rect, new Vector2(rect.width, rect.height), tex, shader);
  }
  public static void Draw(Rect rect, Vector2 uvSize, Texture tex, Shader shader) {
    mat.shader = shader;
    mat.SetTexture("_MainTex", tex);
    Draw(rect, uvSize, mat);
  }
  public static void Draw(Rect rect, Shader shader) {
    mat.shader = shader;
    Draw(rect, new Vector2(rect.width, rect.height), mat);
  }
  public static void Draw(Rect rect, Texture tex, Material mat) {
    mat.SetTexture("_MainTex", tex);
    Draw(rect, new Vector2(rect.width, rect.height), mat);
  }

  public static void DrawLine(List<Vector2> line) {
    if (Event.current.type != EventType.Repaint) {
      return;
    }

    vertexColorMat.SetPass(0);
    GL.Begin(GL.LINES);
    GL.Color(GUI.color);
    {
      // GL.LINES consumes vertices in pairs, so each point after the first is emitted twice to end
      // one segment and start the next: A, B, C yields AB and BC.
      bool first = true;
      foreach (var p in line) {
        GL.Vertex3(p.x, p.y, 0);
        if (!first) {
          GL.Vertex3(p.x, p.y, 0);
        }
        first = false;
      }
    }
    GL.End();
  }

  public static void DrawLine(params Vector2[] points) {
    if (Event.current.type != EventType.Repaint) {
      return;
    }

    vertexColorMat.SetPass(0);
    GL.Begin(GL.LINES);
    GL.Color(GUI.color);
    {
      bool first = true;
      foreach (var p in points) {
        GL.Vertex3(p.x, p.y, 0);
        if (!first) {
          GL.Vertex3(p.x, p.y, 0);
        }
        first = false;
      }
    }
    GL.End();
  }

  public static void UnfocusGUI() {
    // Focusing an empty control name moves keyboard focus off whatever control held it.
    GUI.SetNextControlName(string.Empty);
    GUI.FocusControl(string.Empty);
  }
}
