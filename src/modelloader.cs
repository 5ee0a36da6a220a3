/*
 * Loads assets embedded in the plugin assembly: a skinned model in a custom binary format, and WAV
 * sounds. ReadResource finds a manifest resource by name suffix and returns its bytes, or logs an
 * error and returns null. BuildModel reads a bone hierarchy and then a list of meshes, each with
 * its own PNG texture. It makes one SkinnedMeshRenderer per mesh, all sharing the same bones and
 * bind poses, and attaches a WitchPoser initialised with the bones and their parent indices.
 * LoadWav walks the RIFF chunks to find the format and sample data, then builds an AudioClip from
 * them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace BrariNor
{
    // DLL에 심은 윗치 모델/소리 로더
    static class ModelLoader
    {
        /// <summary>
        /// Matched by suffix because manifest names carry a prefix; the first name ending in
        /// fileName is returned, and null after an error log when none match.
        /// </summary>
        public static byte[] ReadResource(string fileName)
        {
            var asm = Assembly.GetExecutingAssembly();
            foreach (var name in asm.GetManifestResourceNames())
            {
                if (name.EndsWith(fileName))
                {
                    using (var s = asm.GetManifestResourceStream(name))
                    using (var ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
            }
            Plugin.Log.LogError($"DLL 안에서 리소스 '{fileName}'를 찾지 못했습니다.");
            return null;
        }

        public static GameObject BuildModel(Transform parent)
        {
            // Read order: 4-byte ASCII tag and bone count. Per bone: name, parent index, local
            // position and rotation. Then mesh count, and per mesh: name, vertex count, positions,
            // normals, UVs, indices, weights, index count, triangle indices and a length-prefixed
            // PNG.
            byte[] data = ReadResource("witch.gjm");
            if (data == null) return null;

            using (var r = new BinaryReader(new MemoryStream(data)))
            {
                // Any other tag returns null before any GameObject is created.
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "GJM1")
                {
                    Plugin.Log.LogError("witch.gjm 형식이 올바르지 않습니다.");
                    return null;
                }

                var root = new GameObject("Model");
                root.transform.SetParent(parent, false);

                // 뼈대
                int boneCount = r.ReadInt32();
                var bones = new Transform[boneCount];
                var parents = new int[boneCount];
                for (int i = 0; i < boneCount; i++)
                {
                    string bn = ReadString(r);
                    // A parent index must be negative for a root bone or point to an earlier bone,
                    // because bones[pi] must already be filled.
                    int pi = r.ReadInt32();
                    Vector3 lp = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    Quaternion lr = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());

                    var t = new GameObject(bn).transform;
                    t.SetParent(pi < 0 ? root.transform : bones[pi], false);
                    t.localPosition = lp;
                    t.localRotation = lr;
                    bones[i] = t;
                    parents[i] = pi;
                }

                // Bind poses are taken only after the whole hierarchy exists, from each bone's
                // matrix relative to the model root, so the pose as loaded becomes the bind pose.
                // Every mesh shares this array and the same bones array.
                var bindposes = new Matrix4x4[boneCount];
                for (int i = 0; i < boneCount; i++)
                    bindposes[i] = bones[i].worldToLocalMatrix * root.transform.localToWorldMatrix;

                // 메시
                int meshCount = r.ReadInt32();
                for (int m = 0; m < meshCount; m++)
                {
                    string mname = ReadString(r);
                    int vc = r.ReadInt32();
                    var verts = new Vector3[vc];
                    var norms = new Vector3[vc];
                    var uvs = new Vector2[vc];
                    var weights = new BoneWeight[vc];

                    for (int i = 0; i < vc; i++) verts[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    for (int i = 0; i < vc; i++) norms[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    for (int i = 0; i < vc; i++) uvs[i] = new Vector2(r.ReadSingle(), r.ReadSingle());

                    // All four bone indices of every vertex come as one block; the four weights
                    // per vertex follow afterwards, vertex by vertex.
                    var bi = new int[vc * 4];
                    for (int k = 0; k < bi.Length; k++) bi[k] = r.ReadInt32();
                    for (int i = 0; i < vc; i++)
                    {
                        weights[i].boneIndex0 = bi[i * 4];
                        weights[i].boneIndex1 = bi[i * 4 + 1];
                        weights[i].boneIndex2 = bi[i * 4 + 2];
                        weights[i].boneIndex3 = bi[i * 4 + 3];
                        weights[i].weight0 = r.ReadSingle();
                        weights[i].weight1 = r.ReadSingle();
                        weights[i].weight2 = r.ReadSingle();
                        weights[i].weight3 = r.ReadSingle();
                    }

                    int ic = r.ReadInt32();
                    var indices = new int[ic];
                    for (int i = 0; i < ic; i++) indices[i] = r.ReadInt32();

                    byte[] png = r.ReadBytes(r.ReadInt32());

                    var mesh = new Mesh { name = "BrariNor_" + mname };
                    mesh.vertices = verts;
                    mesh.normals = norms;
                    mesh.uv = uvs;
                    mesh.boneWeights = weights;
                    mesh.bindposes = bindposes;
                    mesh.triangles = indices;
                    // Triangles are assigned after the vertex arrays so the indices refer to the
                    // new vertices, and bounds and tangents are computed from the final data.
                    mesh.RecalculateBounds();
                    mesh.RecalculateTangents();

                    // LoadImage replaces the initial 2×2 size with the PNG's own size; Apply(true,
                    // true) rebuilds mipmaps and then makes the texture non-readable.
                    var tex = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                    tex.LoadImage(png);
                    tex.name = "BrariNor_" + mname;
                    tex.wrapMode = TextureWrapMode.Clamp;
                    tex.Apply(true, true);

                    var go = new GameObject(mname);
                    go.transform.SetParent(root.transform, false);
                    var smr = go.AddComponent<SkinnedMeshRenderer>();
                    smr.sharedMesh = mesh;
                    smr.bones = bones;
                    // The first bone in the file is used as the root bone for every mesh.
                    smr.rootBone = bones[0];
                    smr.updateWhenOffscreen = true;
                    smr.sharedMaterial = MakeMaterial(tex);
                }

                // 포즈 콤포넌트 부착
                var poser = root.AddComponent<WitchPoser>();
                // Parent indices are handed over in file order, matching the bones array.
                poser.Init(bones, parents);

                return root;
            }
        }

        static Material MakeMaterial(Texture2D tex)
        {
            // Falls back from HDRP/Lit to Standard with a warning; each property below is set only
            // if the chosen shader has it.
            Shader sh = Shader.Find("HDRP/Lit");
            if (sh == null)
            {
                Plugin.Log.LogWarning("HDRP/Lit 셰이더를 못 찾아서 기본 셰이더를 씁니다.");
                sh = Shader.Find("Standard");
            }
            var mat = new Material(sh) { name = "BrariNor_" + tex.name };
            mat.mainTexture = tex;
            if (mat.HasProperty("_BaseColorMap")) mat.SetTexture("_BaseColorMap", tex);
            if (mat.HasProperty("_BaseColor")) mat.SetColor("_BaseColor", Color.white);
            if (mat.HasProperty("_Smoothness")) mat.SetFloat("_Smoothness", 0.10f);
            if (mat.HasProperty("_Metallic")) mat.SetFloat("_Metallic", 0f);
            // When the shader supports it, culling is turned off so back faces render, and back
            // faces also take part in global illumination.
            if (mat.HasProperty("_DoubleSidedEnable"))
            {
                mat.SetFloat("_DoubleSidedEnable", 1);
                mat.EnableKeyword("_DOUBLESIDED_ON");
                mat.SetFloat("_CullMode", 0);
                mat.SetFloat("_CullModeForward", 0);
                mat.doubleSidedGI = true;
            }
            return mat;
        }

        static string ReadString(BinaryReader r)
        {
            // Strings are a 32-bit byte length followed by that many UTF-8 bytes.
            int n = r.ReadInt32();
            return Encoding.UTF8.GetString(r.ReadBytes(n));
        }

        // WAV (DLL 리소스에서)
        public static AudioClip LoadWav(string fileName, string clipName)
        {
            byte[] wav = ReadResource(fileName);
            if (wav == null) return null;

            // Mono at 24000 Hz is used when no fmt chunk comes before the data chunk.
            int channels = 1, sampleRate = 24000, dataOffset = -1, dataLength = 0;
            // Skips the 12-byte RIFF header to reach the first chunk.
            int offset = 12;
            while (offset + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, offset, 4);
                int size = BitConverter.ToInt32(wav, offset + 4);
                if (id == "fmt ")
                {
                    // Channel count sits 10 bytes past the chunk start and sample rate 12 bytes
                    // past it, just after the 8-byte chunk header and the 2-byte format tag.
                    channels = BitConverter.ToInt16(wav, offset + 10);
                    sampleRate = BitConverter.ToInt32(wav, offset + 12);
                }
                else if (id == "data")
                {
                    dataOffset = offset + 8;
                    // Capped at the bytes actually present, so a truncated file yields only what
                    // it holds.
                    dataLength = Mathf.Min(size, wav.Length - dataOffset);
                    break;
                }
                // Chunks are padded to an even length, so a size of 17 advances 8 + 17 + 1 = 26
                // bytes.
                offset += 8 + size + (size & 1);
            }
            if (dataOffset < 0) { Plugin.Log.LogError($"{fileName}: WAV data가 없습니다."); return null; }

            // Each sample is read as a signed 16-bit value and scaled, so -32768 becomes -1.
            // Channels stay interleaved, so 48000 stereo samples make a clip 24000 frames long.
            int samples = dataLength / 2;
            var floats = new float[samples];
            for (int i = 0; i < samples; i++)
                floats[i] = BitConverter.ToInt16(wav, dataOffset + i * 2) / 32768f;

            var clip = AudioClip.Create(clipName, samples / channels, channels, sampleRate, false);
            clip.SetData(floats, 0);
            return clip;
        }
    }
}
