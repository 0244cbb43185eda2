/*
 * Keeps an adjacency list of integer vertex indices: each vertex owns a list of connected indices,
 * deduplicated on request.
 */
using System.Collections.Generic;
using System.Linq;

internal class VertexVerticesIndex
{
    private readonly List<Vertex> Vertices = new List<Vertex>();

    public int Capacity
    {
        get
        {
            return Vertices.Count;
        }
        // Setting Capacity discards every existing connection, so set it before any Add.
        set
        {
            Vertices.Clear();
            for (var i = 0; i < value; i++)
            {
                Vertices.Add(new Vertex());
            }
        }
    }

	public VertexVerticesIndex ()
	{
	}

    public void Add(int vertex, int connected)
    {
        // One-directional and keeps duplicates; vertex must be below Capacity.
        Vertices[vertex].Vertices.Add(connected);
    }

    public void ConsolidateIndex()
    {
        Vertices.ForEach(t => t.Vertices = t.Vertices.Distinct().ToList());
    }

    /// <summary>
    /// Appends without clearing the caller's list.
    /// </summary>
    public void ListConnectedVertices(int vertex, List<int> vertices)
    {
        vertices.AddRange(Vertices[vertex].Vertices);
    }

    public List<int> ListConnectedVertices(int vertex)
    {
        var vertices = new List<int>();
        ListConnectedVertices(vertex, vertices);
        return vertices;
    }

    class Vertex 
    {
        public List<int> Vertices = new List<int>();
    }
}
