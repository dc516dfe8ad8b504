// Stands in for Accord.MachineLearning's KMeans, which is not served.
namespace Accord.MachineLearning;

/// <summary>
/// One-dimensional k-means (Lloyd's algorithm) on the first value of each row. The centroids start
/// at evenly spaced quantiles of the sorted values, so the same data always gives the same result.
/// </summary>
public class KMeans
{
    private const int MaxIterations = 100;
    private readonly int _k;
    private double[] _centroids = [];

    public KMeans(int k)
    {
        if (k < 1) throw new ArgumentOutOfRangeException(nameof(k));
        _k = k;
    }

    public KMeansClusterCollection Learn(double[][] x)
    {
        var values = x.Select(row => row[0]).ToArray();
        var sorted = values.OrderBy(v => v).ToArray();
        _centroids = Enumerable.Range(0, _k)
            .Select(i => sorted.Length == 0 ? 0 : sorted[(int)((i + 0.5) * sorted.Length / _k)])
            .ToArray();

        var labels = Compute(x);
        for (var iteration = 0; iteration < MaxIterations; iteration++)
        {
            // A cluster left without members keeps its centroid.
            for (var c = 0; c < _k; c++)
            {
                var members = values.Where((_, i) => labels[i] == c).ToArray();
                if (members.Length > 0) _centroids[c] = members.Average();
            }

            var next = Compute(x);
            if (next.SequenceEqual(labels)) break;
            labels = next;
        }

        return new KMeansClusterCollection(_centroids.Select(c => new[] { c }).ToArray());
    }

    /// <summary>
    /// The index of the nearest centroid for each row, in input order; ties go to the lower index.
    /// </summary>
    public int[] Compute(double[][] x)
    {
        return x.Select(row =>
        {
            var best = 0;
            for (var c = 1; c < _centroids.Length; c++)
                if (Math.Abs(row[0] - _centroids[c]) < Math.Abs(row[0] - _centroids[best])) best = c;
            return best;
        }).ToArray();
    }
}

public class KMeansClusterCollection(double[][] centroids)
{
    public double[][] Centroids { get; } = centroids;
}
